/*
 * Equipment without interface slots whose size can be edited only along the axes flagged in its
 * data's _EditDirOfSize. Initialization sizes two arrays to the number of flagged axes. Building
 * the size section gives each flagged axis an integer input and each other axis read-only text. It
 * adds them to the toolbar stored by Call_OnSelectedTheModel rather than to its own parameter, so
 * selection must run first. Edited values arrive as centimetre strings in the three handlers,
 * which replace one axis of Size and pass the new vector to Call_ResetTheModelSize.
 */
using EditorMode.UI;
using EditorMode.UI.RightTools;
using UnityEngine;

/// <summary>
/// 无插槽的可拓展设备
/// </summary>
public class NoneInterfaceExtensionEquipment : BaseEquipment
{
    /// <summary>
    /// Set on selection; the size section adds its items here, not to the toolbar passed in to it.
    /// </summary>
    private RightToolBarControl _rightToolUIControl;

    /// <summary>
    /// Input items for editable axes only, packed in the order Z, X, Y with no gaps for locked
    /// axes.
    /// </summary>
    private Base_UIEditorItem[] _sizeUIItems;
    /// <summary>
    /// At the same index as _sizeUIItems, holds the toolbar's TheCurrItemsToTopSide value read just
    /// before that input was added.
    /// </summary>
    private float[] _toTopSides;

    protected override void OnInitializedTheSelectedEquipment()
    {
        base.OnInitializedTheSelectedEquipment();

        // One slot per flagged axis, so flags of (1,0,1) give two slots for the Z and X inputs.
        var tUpdateSizeItems = _EquipmentData._EditDirOfSize.x +
                               _EquipmentData._EditDirOfSize.y +
                               _EquipmentData._EditDirOfSize.z;
        _sizeUIItems = new Base_UIEditorItem[tUpdateSizeItems];
        _toTopSides = new float[tUpdateSizeItems];
    }

    public override void Call_OnSelectedTheModel(RightToolBarControl t_rightToolUI)
    {
        _rightToolUIControl = t_rightToolUI;
        base.Call_OnSelectedTheModel(t_rightToolUI);
    }

    protected override void Call_ResetTheSelectedModel_Size(RightToolBarControl t_rightToolUI)
    {
        Base_UIEditorItem tEditItmeIntance;

        var tUIIndex = 0;

        _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.title, null, "尺寸");

        //Z size
        var tValue = (int)(Size.z * 100);
        // A zero flag gives plain text with no handler and uses no slot. A nonzero flag adds an
        // Int input wired to the Z handler and advances tUIIndex.
        if (_EquipmentData._EditDirOfSize.z == 0)
        {
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null,
                "长(cm)", tValue.ToString());
        }
        else
        {
            // Read before the item is added, so it marks the toolbar position where this input
            // begins.
            _toTopSides[tUIIndex] = _rightToolUIControl.TheCurrItemsToTopSide;

            tEditItmeIntance = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_SizeZ, "长(cm)",
                tValue.ToString(), "Int");
            _sizeUIItems[tUIIndex] = tEditItmeIntance;
            tUIIndex++;
        }

        //X size
        tValue = (int)(Size.x * 100);
        if (_EquipmentData._EditDirOfSize.x == 0)
        {
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null,
                "宽(cm)", tValue.ToString());
        }
        else
        {
            _toTopSides[tUIIndex] = _rightToolUIControl.TheCurrItemsToTopSide;

            tEditItmeIntance = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_SizeX, "宽(cm)",
                tValue.ToString(), "Int");
            _sizeUIItems[tUIIndex] = tEditItmeIntance;
            tUIIndex++;
        }

        //Y size
        tValue = (int)(Size.y * 100);
        if (_EquipmentData._EditDirOfSize.y == 0)
        {
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null,
                "高(cm)", tValue.ToString());
        }
        else
        {
            _toTopSides[tUIIndex] = _rightToolUIControl.TheCurrItemsToTopSide;

            tEditItmeIntance = _rightToolUIControl.AddTheUIItemToRightToolsBar(
                RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_SizeY, "高(cm)",
                tValue.ToString(), "Int");
            _sizeUIItems[tUIIndex] = tEditItmeIntance;
            tUIIndex++;
        }
    }

    /// <summary>
    /// Adds nothing beyond the base behaviour.
    /// </summary>
    protected override void Call_UpdateSizeUIItems()
    {
        base.Call_UpdateSizeUIItems();
    }

    private void Event_UIEditChange_SizeX(string t_value)
    {
        // If the text does not parse, TryParse leaves 0, so that axis becomes 0. Centimetres
        // convert back with 0.01, so "150" gives 1.5.
        int.TryParse(t_value, out var tSizeX);
        var tSize = new Vector3(tSizeX * 0.01f, Size.y, Size.z);
        Call_ResetTheModelSize(tSize);
    }

    private void Event_UIEditChange_SizeY(string t_value)
    {
        // Same conversion as for X: a non-numeric entry gives 0.
        int.TryParse(t_value, out var tSizeY);

        var tSize = new Vector3(Size.x, tSizeY * 0.01f, Size.z);
        Call_ResetTheModelSize(tSize);
    }

    private void Event_UIEditChange_SizeZ(string t_value)
    {
        var tSizeZ = 0;
        // The value is converted by 0.01 into the Z component; an unparsable entry resets it to 0.
        int.TryParse(t_value, out tSizeZ);

        var tSize = new Vector3(Size.x, Size.y, tSizeZ * 0.01f);
        Call_ResetTheModelSize(tSize);
    }
}
