/*
 * Binds a property panel to an entity's SimpleGroundStacking_DefComponent and AnimatorComponent,
 * showing grid size, count, AGV type and two animator speeds, and writing edits back. OnInitUI
 * locates any unassigned controls by name, builds the AGV type catalogue from model button data
 * with hard-coded fallbacks, fills the dropdowns and wires listeners. UpdateUI must then be called
 * with an entity to load values and subscribe to the component's properties. The mIsRefreshing
 * flag is shared by every path that sets dropdown values in code, so the dropdown listeners don't
 * write those values back as user edits. Each accepted edit updates the component and records a
 * delta or old/new pair through OperationHistoryMgr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ECS;
using UniRx;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using SyvoZo;
using UnityEngine.UI;

public class PropertyView_AgvXX : PropertyView
{
    /// <summary>
    /// Component names used as the first element of the property path passed to
    /// OperationHistoryMgr.
    /// </summary>
    private const string ComponentName = nameof(SimpleGroundStacking_DefComponent);
    private const string AnimatorComponentName = nameof(AnimatorComponent);
    /// <summary>
    /// mLineTypes puts these in a fixed order, so line dropdown index 0 is PalletLineType and index
    /// 1 is BoxLineType, and RefreshAgvTypeDropdown relies on that index order.
    /// </summary>
    private const string PalletLineType = "托盘线搬运设备";
    private const string BoxLineType = "箱式线搬运设备";

    [Header("AGV Layout")]
    [SerializeField] private TMP_InputField mRowInput;
    [SerializeField] private TMP_InputField mColumnInput;

    [Header("AGV Type")]
    [SerializeField] private TMP_Dropdown mLineTypeDropdown;
    [SerializeField] private TMP_Dropdown mAgvTypeDropdown;

    [Header("AGV Count")]
    [SerializeField] private TMP_InputField mAgvCountInput;

    [Header("AGV Speed")]
    [SerializeField] private TMP_InputField mMoveSpeedInput;
    [SerializeField] private TMP_InputField mAngularSpeedInput;

    /// <summary>
    /// Model ids looked up in AnalysisModeEX model button data; their order sets the order of the
    /// AGV options within each line type.
    /// </summary>
    private readonly int[] mAgvModelIds = {2, 6, 10, 14, 21};
    private readonly List<string> mLineTypes = new() {PalletLineType, BoxLineType};
    /// <summary>
    /// mAllAgvTypes holds one entry per model id; mCurrentAgvTypes is the subset for the selected
    /// line type, and its indices match the AGV type dropdown's option indices.
    /// </summary>
    private readonly List<AgvTypeData> mAllAgvTypes = new();
    private readonly List<AgvTypeData> mCurrentAgvTypes = new();
    private SimpleGroundStacking_DefComponent mAgvComponent;
    private AnimatorComponent mAnimatorComponent;
    /// <summary>
    /// True while code sets dropdown values itself; both dropdown listeners return early while it
    /// is set.
    /// </summary>
    private bool mIsRefreshing;

    public override void OnInitUI()
    {
        base.OnInitUI();
        FindControlsIfNeeded();
        // InitAgvTypes must run before InitDropdowns because the AGV type dropdown is filled from
        // mAllAgvTypes.
        InitAgvTypes();
        InitDropdowns();
        RegisterListeners();
    }

    /// <summary>
    /// Fills only fields left unassigned in the inspector, trying several object names for each in
    /// turn; a control still not found stays null, and every later use of it checks for that.
    /// </summary>
    private void FindControlsIfNeeded()
    {
        if (!mRowInput)
        {
            mRowInput = FindInputField("RowInput", "mRowInput", "CargoRow", "AGVRowInput");
        }

        if (!mColumnInput)
        {
            mColumnInput = FindInputField("ColumnInput", "mColumnInput", "CargoColumn", "AGVColumnInput");
        }

        if (!mAgvCountInput)
        {
            mAgvCountInput = FindInputField("AgvCountInput", "AGVCountInput", "mAgvCountInput");
        }

        if (!mMoveSpeedInput)
        {
            mMoveSpeedInput = FindInputField("MoveSpeedInput", "mMoveSpeedInput", "AGVMoveSpeedInput");
        }

        if (!mAngularSpeedInput)
        {
            mAngularSpeedInput = FindInputField("AngularSpeedInput", "AngleSpeedInput", "mAngularSpeedInput",
                "AGVAngularSpeedInput");
        }

        if (!mLineTypeDropdown)
        {
            mLineTypeDropdown = FindDropdown("LineTypeDropdown", "mLineTypeDropdown", "AGVLineTypeDropdown");
        }

        if (!mAgvTypeDropdown)
        {
            mAgvTypeDropdown = FindDropdown("AgvTypeDropdown", "AGVTypeDropdown", "mAgvTypeDropdown");
        }
    }

    /// <summary>
    /// Returns the first match in the order of names: for each name found by FindComponent_BFS
    /// under this transform, an input field on that object itself is preferred, then one on any
    /// child, inactive ones included; null if no name yields one.
    /// </summary>
    private TMP_InputField FindInputField(params string[] names)
    {
        foreach (var name in names)
        {
            var target = transform.FindComponent_BFS<Transform>(name);
            if (!target)
            {
                continue;
            }

            var inputField = target.GetComponent<TMP_InputField>();
            if (inputField)
            {
                return inputField;
            }

            inputField = target.GetComponentInChildren<TMP_InputField>(true);
            if (inputField)
            {
                return inputField;
            }
        }

        return null;
    }

    /// <summary>
    /// Same lookup order as FindInputField, for dropdowns.
    /// </summary>
    private TMP_Dropdown FindDropdown(params string[] names)
    {
        foreach (var name in names)
        {
            var target = transform.FindComponent_BFS<Transform>(name);
            if (!target)
            {
                continue;
            }

            var dropdown = target.GetComponent<TMP_Dropdown>();
            if (dropdown)
            {
                return dropdown;
            }

            dropdown = target.GetComponentInChildren<TMP_Dropdown>(true);
            if (dropdown)
            {
                return dropdown;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the catalogue from scratch, loading model button data once if it is still null.
    /// Configured modelName and subClass are used where present, and fallbacks fill any missing
    /// config or null field; e.g. id 21 with no config gets BoxLineType, id 2 gets PalletLineType.
    /// </summary>
    private void InitAgvTypes()
    {
        mAllAgvTypes.Clear();
        if (AnalysisModeEX.modelButtonData == null)
        {
            AnalysisModeEX.UpdateModeButtonData();
        }

        foreach (var modelId in mAgvModelIds)
        {
            // If loading still left the data null, no lookup is attempted and all entries use the
            // fallbacks.
            var config = AnalysisModeEX.modelButtonData != null
                ? AnalysisModeEX.GetModelButtonDataById(modelId.ToString())
                : null;

            mAllAgvTypes.Add(new AgvTypeData
            {
                ModelId = modelId,
                ModelName = config?.modelName ?? GetFallbackModelName(modelId),
                LineType = config?.subClass ?? GetFallbackLineType(modelId)
            });
        }
    }

    /// <summary>
    /// Unknown ids get an empty name, which ApplySelectedAgvType refuses to apply.
    /// </summary>
    private string GetFallbackModelName(int modelId)
    {
        return modelId switch
        {
            2 => "叉式agv",
            6 => "辊道AGV",
            10 => "链式AGV",
            14 => "潜伏式AGV",
            21 => "箱式辊道AGV",
            _ => string.Empty
        };
    }

    private string GetFallbackLineType(int modelId)
    {
        return modelId == 21 ? BoxLineType : PalletLineType;
    }

    private void InitDropdowns()
    {
        if (mLineTypeDropdown)
        {
            mLineTypeDropdown.ClearOptions();
            mLineTypeDropdown.AddOptions(mLineTypes);
        }

        // Index 0 shows the PalletLineType models with the first one selected; nothing is written
        // to a component here.
        RefreshAgvTypeDropdown(0);
    }

    private void RegisterListeners()
    {
        // Text fields commit on end of edit; row and column share SetGridValue, and the speed
        // fields pass their slot in Speeds (0 move, 1 angular) plus their own field so invalid
        // text can be restored.
        mRowInput?.onEndEdit.AddListener(value => SetGridValue(value, false));
        mColumnInput?.onEndEdit.AddListener(value => SetGridValue(value, true));
        mAgvCountInput?.onEndEdit.AddListener(SetAgvCount);
        mMoveSpeedInput?.onEndEdit.AddListener(value => SetAnimatorSpeed(0, value, mMoveSpeedInput));
        mAngularSpeedInput?.onEndEdit.AddListener(value => SetAnimatorSpeed(1, value, mAngularSpeedInput));
        // A user change of line type rebuilds the AGV list with its first entry selected and
        // immediately applies that entry to the component.
        mLineTypeDropdown?.onValueChanged.AddListener(value =>
        {
            if (mIsRefreshing)
            {
                return;
            }

            RefreshAgvTypeDropdown(value);
            ApplySelectedAgvType();
        });
        mAgvTypeDropdown?.onValueChanged.AddListener(_ =>
        {
            if (mIsRefreshing)
            {
                return;
            }

            ApplySelectedAgvType();
        });
    }

    public override void UpdateUI(Entity entity)
    {
        // Disposes subscriptions to the previously shown entity before binding the new one.
        disposable.Clear();
        base.UpdateUI(entity);

        mAgvComponent = Coordinator.Instance.GetComponent<SimpleGroundStacking_DefComponent>(entity);
        mAnimatorComponent = Coordinator.Instance.GetComponent<AnimatorComponent>(entity);
        // Controls are enabled per component: the speed fields need an AnimatorComponent with a
        // Speeds array, the rest need the AGV component.
        SetAgvControlsInteractable(mAgvComponent != null);
        SetSpeedControlsInteractable(mAnimatorComponent?.Speeds != null);
        if (mAgvComponent == null)
        {
            ClearAgvFields();
            return;
        }

        // The flag guards the initial fill so dropdown changes made here aren't applied back to
        // the component.
        mIsRefreshing = true;
        UpdateGridInputs(mAgvComponent.gridTable.Value);
        SetInputText(mAgvCountInput, mAgvComponent.goodsRetentionRate.Value.ToString());
        UpdateTypeDropdowns(mAgvComponent.goodsName.Value);
        UpdateSpeedInputs();
        mIsRefreshing = false;

        // Later changes to the component, including those made by this panel's own edits, are
        // pushed back into the fields; these subscriptions are disposed by the next UpdateUI.
        mAgvComponent.gridTable.Subscribe(UpdateGridInputs).AddTo(disposable);
        mAgvComponent.goodsRetentionRate.Subscribe(value => SetInputText(mAgvCountInput, value.ToString()))
            .AddTo(disposable);
        mAgvComponent.goodsName.Subscribe(UpdateTypeDropdowns).AddTo(disposable);
    }

    /// <summary>
    /// Column maps to x and row to y of gridTable; z isn't shown.
    /// </summary>
    private void UpdateGridInputs(Vector3Int gridTable)
    {
        SetInputText(mColumnInput, gridTable.x.ToString());
        SetInputText(mRowInput, gridTable.y.ToString());
    }

    private void UpdateSpeedInputs()
    {
        if (mAnimatorComponent?.Speeds == null)
        {
            SetInputText(mMoveSpeedInput, string.Empty);
            SetInputText(mAngularSpeedInput, string.Empty);
            return;
        }

        // A missing array slot shows an empty field instead of failing.
        SetInputText(mMoveSpeedInput, mAnimatorComponent.Speeds.Length > 0 ? mAnimatorComponent.Speeds[0].ToString() : string.Empty);
        SetInputText(mAngularSpeedInput, mAnimatorComponent.Speeds.Length > 1 ? mAnimatorComponent.Speeds[1].ToString() : string.Empty);
    }

    /// <summary>
    /// Maps a stored name back to its line type and AGV entry. An unknown name falls back to the
    /// first catalogue entry's line type, and since the name isn't in that list,
    /// RefreshAgvTypeDropdown then selects index 0. The earlier flag value is restored rather than
    /// cleared so a caller already refreshing stays guarded.
    /// </summary>
    private void UpdateTypeDropdowns(string agvName)
    {
        if (!mLineTypeDropdown || !mAgvTypeDropdown)
        {
            return;
        }

        var previousRefreshing = mIsRefreshing;
        mIsRefreshing = true;
        var matchedAgv = mAllAgvTypes.FirstOrDefault(item => item.ModelName == agvName)
                         ?? mAllAgvTypes.FirstOrDefault();
        var lineType = matchedAgv?.LineType ?? PalletLineType;
        // IndexOf gives -1 for a configured line type that is neither known string; Max turns that
        // into 0.
        var lineIndex = Mathf.Max(0, mLineTypes.IndexOf(lineType));
        mLineTypeDropdown.value = lineIndex;
        mLineTypeDropdown.RefreshShownValue();
        RefreshAgvTypeDropdown(lineIndex, agvName);
        mIsRefreshing = previousRefreshing;
    }

    /// <summary>
    /// Filters the catalogue to the line type at lineIndex, with out-of-range indices meaning
    /// PalletLineType, then selects selectedAgvName if listed, otherwise index 0. E.g. index 1 with
    /// fallback data leaves only model 21. The flag is set during the rebuild because setting the
    /// dropdown value raises onValueChanged.
    /// </summary>
    private void RefreshAgvTypeDropdown(int lineIndex, string selectedAgvName = null)
    {
        if (!mAgvTypeDropdown)
        {
            return;
        }

        var previousRefreshing = mIsRefreshing;
        mIsRefreshing = true;
        var lineType = lineIndex >= 0 && lineIndex < mLineTypes.Count ? mLineTypes[lineIndex] : PalletLineType;
        mCurrentAgvTypes.Clear();
        mCurrentAgvTypes.AddRange(mAllAgvTypes.Where(item => item.LineType == lineType));

        mAgvTypeDropdown.ClearOptions();
        mAgvTypeDropdown.AddOptions(mCurrentAgvTypes.Select(item => item.ModelName).ToList());

        // With an empty list the dropdown value is left as it was.
        if (mCurrentAgvTypes.Count > 0)
        {
            var selectedIndex = string.IsNullOrEmpty(selectedAgvName)
                ? 0
                : mCurrentAgvTypes.FindIndex(item => item.ModelName == selectedAgvName);
            if (selectedIndex < 0)
            {
                selectedIndex = 0;
            }

            mAgvTypeDropdown.value = selectedIndex;
        }

        mAgvTypeDropdown.RefreshShownValue();
        mIsRefreshing = previousRefreshing;
    }

    /// <summary>
    /// Parses the text, clamps it to at least 1 and changes only x (column) or y (row); unparsable
    /// text restores the fields from the component. z is also raised to at least 1, so an edit can
    /// change z even when the typed value matches: old (3,2,0) with column 3 typed gives (3,2,1),
    /// and the delta (0,0,1) is recorded.
    /// </summary>
    private void SetGridValue(string value, bool isColumn)
    {
        if (mAgvComponent == null)
        {
            return;
        }

        if (!int.TryParse(value, out var index))
        {
            UpdateGridInputs(mAgvComponent.gridTable.Value);
            return;
        }

        index = Mathf.Max(1, index);
        var oldGridTable = mAgvComponent.gridTable.Value;
        var gridTable = oldGridTable;
        gridTable.z = Mathf.Max(1, gridTable.z);
        if (isColumn)
        {
            gridTable.x = index;
        }
        else
        {
            gridTable.y = index;
        }

        // An unchanged table only re-shows the values, which also replaces typed text such as 0
        // with the clamped 1 when 1 is already stored.
        if (gridTable == oldGridTable)
        {
            UpdateGridInputs(oldGridTable);
            return;
        }

        // History stores the difference, not the new value, so it is taken before the assignment;
        // the assignment then refreshes the fields through the gridTable subscription.
        var addValue = gridTable - oldGridTable;
        mAgvComponent.gridTable.Value = gridTable;
        string[] agvPropertyPath = {ComponentName, nameof(SimpleGroundStacking_DefComponent.gridTable)};
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
            agvPropertyPath, GlobalMath.TransformVec3ToString(addValue));
    }

    /// <summary>
    /// Same pattern on goodsRetentionRate: parse, clamp at 0, restore on bad text, and on a change
    /// store the value and record the signed delta; e.g. 5 to 3 records -2.
    /// </summary>
    private void SetAgvCount(string value)
    {
        if (mAgvComponent == null)
        {
            return;
        }

        if (!int.TryParse(value, out var count))
        {
            SetInputText(mAgvCountInput, mAgvComponent.goodsRetentionRate.Value.ToString());
            return;
        }

        count = Mathf.Max(0, count);
        var addValue = count - mAgvComponent.goodsRetentionRate.Value;
        if (addValue == 0)
        {
            SetInputText(mAgvCountInput, count.ToString());
            return;
        }

        mAgvComponent.goodsRetentionRate.Value = count;
        string[] countPropertyPath =
            {ComponentName, nameof(SimpleGroundStacking_DefComponent.goodsRetentionRate)};
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
            countPropertyPath, addValue.ToString());
    }

    /// <summary>
    /// Takes the selected entry of mCurrentAgvTypes, clamped in case the dropdown value is out of
    /// range, and writes its name to goodsName only if it differs. Unlike the numeric edits, the
    /// history entry is the old and new names joined by a comma. Setting goodsName fires its
    /// subscription, which reruns UpdateTypeDropdowns under the flag.
    /// </summary>
    private void ApplySelectedAgvType()
    {
        if (mAgvComponent == null || !mAgvTypeDropdown || mCurrentAgvTypes.Count == 0)
        {
            return;
        }

        var index = Mathf.Clamp(mAgvTypeDropdown.value, 0, mCurrentAgvTypes.Count - 1);
        var agvName = mCurrentAgvTypes[index].ModelName;
        if (string.IsNullOrEmpty(agvName) || mAgvComponent.goodsName.Value == agvName)
        {
            return;
        }

        var oldValue = mAgvComponent.goodsName.Value;
        mAgvComponent.goodsName.Value = agvName;
        string[] propertyPath = {ComponentName, nameof(SimpleGroundStacking_DefComponent.goodsName)};
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
            propertyPath, $"{oldValue},{agvName}");
    }

    /// <summary>
    /// Ignores edits when the Speeds slot doesn't exist. The typed value is parsed as an integer,
    /// clamped at 0 and recorded as a delta under the slot index. Speeds has no subscription here,
    /// so the field is rewritten directly after a change.
    /// </summary>
    private void SetAnimatorSpeed(int speedIndex, string speed, TMP_InputField input)
    {
        if (mAnimatorComponent?.Speeds == null || speedIndex >= mAnimatorComponent.Speeds.Length)
        {
            return;
        }

        if (!int.TryParse(speed, out var animatorSpeed))
        {
            SetInputText(input, mAnimatorComponent.Speeds[speedIndex].ToString());
            return;
        }

        animatorSpeed = Mathf.Max(0, animatorSpeed);
        var addValue = animatorSpeed - mAnimatorComponent.Speeds[speedIndex];
        if (addValue == 0)
        {
            SetInputText(input, animatorSpeed.ToString());
            return;
        }

        mAnimatorComponent.Speeds[speedIndex] = animatorSpeed;
        SetInputText(input, animatorSpeed.ToString());
        string[] speedPropertyPath = {AnimatorComponentName, speedIndex.ToString()};
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
            speedPropertyPath, addValue.ToString());
    }

    /// <summary>
    /// Null-checked setter used by every field update.
    /// </summary>
    private void SetInputText(TMP_InputField input, string value)
    {
        if (!input)
        {
            return;
        }

        input.text = value;
    }

    /// <summary>
    /// Leaves the speed inputs alone; those follow SetSpeedControlsInteractable.
    /// </summary>
    private void SetAgvControlsInteractable(bool interactable)
    {
        if (mRowInput)
        {
            mRowInput.interactable = interactable;
        }

        if (mColumnInput)
        {
            mColumnInput.interactable = interactable;
        }

        if (mAgvCountInput)
        {
            mAgvCountInput.interactable = interactable;
        }

        if (mLineTypeDropdown)
        {
            mLineTypeDropdown.interactable = interactable;
        }

        if (mAgvTypeDropdown)
        {
            mAgvTypeDropdown.interactable = interactable;
        }
    }

    private void SetSpeedControlsInteractable(bool interactable)
    {
        if (mMoveSpeedInput)
        {
            mMoveSpeedInput.interactable = interactable;
        }

        if (mAngularSpeedInput)
        {
            mAngularSpeedInput.interactable = interactable;
        }
    }

    /// <summary>
    /// Empties text only; dropdown selections keep their current values.
    /// </summary>
    private void ClearAgvFields()
    {
        SetInputText(mRowInput, string.Empty);
        SetInputText(mColumnInput, string.Empty);
        SetInputText(mAgvCountInput, string.Empty);
        SetInputText(mMoveSpeedInput, string.Empty);
        SetInputText(mAngularSpeedInput, string.Empty);
    }

    /// <summary>
    /// Dropping both component references makes every edit handler return early until the next
    /// UpdateUI.
    /// </summary>
    public override void ClearUI()
    {
        base.ClearUI();
        mAgvComponent = null;
        mAnimatorComponent = null;
        ClearAgvFields();
        SetAgvControlsInteractable(false);
        SetSpeedControlsInteractable(false);
    }

    /// <summary>
    /// Catalogue entry; LineType must equal one of the mLineTypes strings for the entry to appear
    /// in the AGV dropdown.
    /// </summary>
    private class AgvTypeData
    {
        public int ModelId;
        public string LineType;
        public string ModelName;
    }
}
