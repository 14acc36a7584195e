/*
 * Lets a two-ended piece of equipment be lengthened along its local z axis while its two
 * interfaces follow its ends. Depending on config, a length change either only stretches one
 * scaled part, or also fills the middle with pooled copies of a repeated segment laid out evenly.
 * Which axes may be edited depends on whether each axis's pair of interfaces still has a free end.
 * The right-hand toolbar size rows swap in place between input and read-only text as links change.
 * Call_ResetTheModelSize calls the length setter before storing Size, because the end correction
 * uses the old length.
 */
using System;
using UnityEngine;

using EditorMode.UI.RightTools;
using EditorMode.UI;

/// <summary>
/// 双接口可延申装备
/// </summary>
public class DoubleInterfaceExtensionEquipment : MultiInterfaceEquipment
{
    protected GameObject extensionObj;                        //可延长比例部分
    protected GameObject repeatedObj;                         //可循环管道部分
    protected Vector3 repeatedDir;                            //管道循环的方向

    /// <summary>
    /// The length at initialisation; any requested length below it is rejected.
    /// </summary>
    private float defaultEquipmentLength = 0;                 //管道刚生成时的长度
    /// <summary>
    /// Length of each fixed end part. For example, default 3 with repeated length 1 gives 1 per
    /// end.
    /// </summary>
    private float endLengthOfEquipment = 0;                   //装备末端固定部分的长度

    /// <summary>
    /// Chosen once in Initialized from _TypeOfEditorSize.
    /// </summary>
    private Action<float> Action_SetEquipmentLength;          //根据编辑模式选择方法

    public override void Initialized(BaseModelManager t_modelMgr, GameObject equipmentObj, EquipmentData t_equipmentData)
    {
        base.Initialized(t_modelMgr, equipmentObj, t_equipmentData);

        defaultEquipmentLength = Size.z;
        endLengthOfEquipment = (defaultEquipmentLength - _EquipmentData._RepeatedLength) * 0.5f;

        extensionObj = _EquipmentData._ExtensionObj.gameObject;
        repeatedDir = extensionObj.transform.forward;

        // Mode 0 only stretches the scaled part. Any other value also repeats segments and needs
        // repeatedObj.
        if (_EquipmentData._TypeOfEditorSize == 0)
        {
            Action_SetEquipmentLength = SetEquipmentLength_UV;
        }
        else
        {
            Action_SetEquipmentLength = SetEquipmentLength_Model;
            repeatedObj = _EquipmentData._RepeatedObj.gameObject;
        }
    }

    /// <summary>
    /// Interfaces are grouped two per editable axis, in x, y, z order. An axis stays editable only
    /// while at least one of its pair is unlinked. For example, with config (0,0,1), the x and y
    /// ranges are empty and z checks interfaces 0 and 1; if both are linked, z returns 0 and the
    /// length is locked.
    /// </summary>
    public override Vector3Int GetTheEditDirOfSize()
    {
        Vector3Int l_theDir = Vector3Int.zero;
        int l_index = 0;
        // i is set to the start of each axis's interfaces before that axis's loop.
        int i = l_index;

        //确定X
        l_index += _EquipmentData._EditDirOfSize.x * 2;
        for (; i < l_index; i++)
        {
            if (interfaces[i].linkInterface == null)
            {
                l_theDir.x = 1;
                break;
            }
        }

        //确定Y
        i = l_index;
        l_index += _EquipmentData._EditDirOfSize.y * 2;
        for (; i < l_index; i++)
        {
            if (interfaces[i].linkInterface == null)
            {
                l_theDir.y = 1;
                break;
            }
        }

        //确定Z
        i = l_index;
        l_index += _EquipmentData._EditDirOfSize.z * 2;
        for (; i < l_index; i++)
        {
            if (interfaces[i].linkInterface == null)
            {
                l_theDir.z = 1;
                break;
            }
        }

        return l_theDir;
    }
    public override void Call_ResetTheModelSize(Vector3 t_newSize)
    {
        Vector3Int l_theEditDir = GetTheEditDirOfSize();

        // Only a z edit changes geometry; x and y edits just update Size.
        if (l_theEditDir.z == 1)
        {
            // Returns before Size is assigned, so the stored size stays the old one.
            if (t_newSize.z < defaultEquipmentLength)
            {
                return;
            }
            // Runs before Size is updated, because ScaleExtensionEquipment measures the change
            // from the old Size.z.
            Action_SetEquipmentLength(t_newSize.z);
        }

        Size = t_newSize;
    }


    public override void Call_ClearTheModelsInfo()
    {
        // Only repeat mode has pooled children. They are pushed from the last index back, using
        // the first child's name as the pool key.
        if (_EquipmentData._TypeOfEditorSize == 1)
        {
            Transform l_childTrans = repeatedObj.transform.GetChild(0);
            for (int i = repeatedObj.transform.childCount - 1; i > -1; i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(l_childTrans.name, repeatedObj.transform.GetChild(i));
            }
        }

        base.Call_ClearTheModelsInfo();
    }
    /// <summary>
    /// 设置装备长度
    /// </summary>
    /// <param name="length">长度</param>
    protected void SetEquipmentLength_Model(float length)
    {
        // For example, default 3, repeated length 1 and length 5.5 give a repeat length of 3.5,
        // which is 3.5 segments, truncated to 3 below.
        float l_repeatLength = length - (defaultEquipmentLength - _EquipmentData._RepeatedLength);//设备可循环  缩放的长度
        float l_childrenNum = l_repeatLength / _EquipmentData._RepeatedLength;//缩放的长度能容纳几段模型

        ScaleExtensionEquipment(length);                    //设置缩放的装备（如装备末尾）

        int l_intLength = (int)l_childrenNum;                             //当前长度所拥有的管道数量
        // For example, 1 existing child and 3 needed gives -2; 5 existing and 3 needed gives 2.
        int l_min = repeatedObj.transform.childCount - l_intLength;  //差值，> 0 则管道数量多了，< 0则管道数量少了
        int j = 0;
        Transform l_copyTrans = repeatedObj.transform.GetChild(j);  // 复制的源对象
        if (l_min > 0)
        {
            //需要减少管道数量
            j = repeatedObj.transform.childCount - 1;
            // For example, with 5 children and 3 needed, this pushes child 4 and stops at j = 3.
            for (; j > l_intLength; j--)
            {
                Singleton<PoolsManager>.Instance.PushObj(l_copyTrans.name, repeatedObj.transform.GetChild(j));
            }
            // Pushes child l_intLength as well, leaving exactly l_intLength children.
            Singleton<PoolsManager>.Instance.PushObj(l_copyTrans.name, repeatedObj.transform.GetChild(j));
        }
        else
        {
            //需要增加管道数量
            j = l_min;
            // For example, -2 runs twice, adding two copies of child 0.
            for (; j < 0; j++)
            {
                // New copies are created under repeatedObj so the spacing loop below reaches them.
                Singleton<PoolsManager>.Instance.GetObjByInstantiate(l_copyTrans.name, l_copyTrans, repeatedObj.transform);
            }
        }

        // Segments are spread evenly over the repeat length: 3.5 / 3 is about 1.167 apart.
        float l_magnitude = l_repeatLength / l_intLength;  //容纳管道的平局距离

        // The first segment is centred half of (repeat length minus one segment) behind
        // repeatedObj. For example, 3.5 gives 1.25 back, so centres fall at -1.25, -0.083 and
        // 1.083.
        Vector3 l_originPos = repeatedObj.transform.position - repeatedDir * (l_repeatLength - _EquipmentData._RepeatedLength) * 0.5f;    //管道起始摆放位置

        for (int i = 0; i < l_intLength; i++)
        {
            repeatedObj.transform.GetChild(i).position = l_originPos + i * l_magnitude * repeatedDir;
            // Every copy takes the source segment's rotation.
            repeatedObj.transform.GetChild(i).rotation = l_copyTrans.rotation;
        }
    }

    protected void SetEquipmentLength_UV(float length)
    {
        ScaleExtensionEquipment(length);
    }

    /// <summary>
    /// 缩放装备
    /// </summary>
    /// <param name="newLength">新长度</param>
    private void ScaleExtensionEquipment(float newLength)
    {
        Vector3 l_size = extensionObj.transform.localScale;
        // For example, length 5 with end parts of 1 gives a z scale of 3.
        l_size.z = newLength - endLengthOfEquipment * 2;
        extensionObj.transform.localScale = l_size;
        repeatedDir = extensionObj.transform.forward;

        //位置修正
        l_size = (newLength - Size.z) * repeatedDir * 0.5f;       //获取修正差值
        interfaces[0].interfaceTrans.position -= l_size;                     //接口1矫正
        interfaces[1].interfaceTrans.position += l_size;                     //接口2矫正

        // When only one end is linked, the whole object shifts by the half change; when both or
        // neither end is linked, it stays where it is.
        if (interfaces[0].linkInterface != null)
        {
            if (interfaces[1].linkInterface == null)
            {
                selfObj.transform.position += l_size;           //当只有接口1连接时根据末端矫正本身
            }
        }
        else
        {
            if (interfaces[1].linkInterface != null)
            {
                selfObj.transform.position -= l_size;           //当只有接口2连接时根据末端矫正本身
            }
        }
    }
    /// <summary>
    /// 合并3个碰撞体为1个
    /// </summary>
    private void CombineMeshCollider()
    {
        // Takes the MeshCollider of the first grandchild under each of selfObj's first three
        // children. localToWorldMatrix puts the combined vertices in world space.
        Mesh combinedMesh = new Mesh();                             // 创建一个新的Mesh
        MeshCollider[] meshColliders = new MeshCollider[3];         // 创建一个数组来存储所有子物体的MeshCollider
        MeshCollider meshCollider;
        CombineInstance[] combine = new CombineInstance[meshColliders.Length];

        for (int i = 0; i < 3; i++)
        {
            meshCollider = selfObj.transform.GetChild(i).GetChild(0).GetComponent<MeshCollider>();
            meshColliders[i] = meshCollider;
        }

        for (int i = 0; i < meshColliders.Length; i++)
        {
            combine[i].mesh = meshColliders[i].sharedMesh;
            combine[i].transform = meshColliders[i].transform.localToWorldMatrix;
        }

        combinedMesh.CombineMeshes(combine, true);                  // 合并所有子物体的MeshCollider
    }

    //--------------------------------------------------------------------------------------------------------------------------
    protected Base_UIEditorItem[] _sizeUIItems;                                       //尺寸修改UI元素
    /// <summary>
    /// The toolbar offset recorded just before each editable row was added, index-aligned with
    /// _sizeUIItems.
    /// </summary>
    float[] _toTopSides;                                                              //元素离上边界的距离
    protected RightToolBarControl _rightToolUIControl;                                //右侧工具栏控制器

    #region 设备选择
    protected override void OnInitializedTheSelectedEquipment()
    {
        base.OnInitializedTheSelectedEquipment();
        // One slot per editable axis; for example, (0,0,1) gives one slot.
        int l_dirCount = _EquipmentData._EditDirOfSize.x + _EquipmentData._EditDirOfSize.y + _EquipmentData._EditDirOfSize.z;
        _sizeUIItems = new Base_UIEditorItem[l_dirCount];
        _toTopSides = new float[l_dirCount];
    }
    protected override void Call_ResetTheSelectedModel_Size(RightToolBarControl t_rightToolUI)
    {
        _rightToolUIControl = t_rightToolUI;
        Base_UIEditorItem l_UIItem;
        int l_itemIndex = 0;

        _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.title, null, "尺寸");

        int l_size = 0;

        //X
        l_size = (int)(Size.z * 100);
        if (_EquipmentData._EditDirOfSize.z == 0)
        {
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null, "长(cm)", l_size.ToString());
        }
        else
        {
            // Records the offset before adding the row, so CheckTheModelSize can rebuild the row
            // at the same place.
            _toTopSides[l_itemIndex] = _rightToolUIControl.TheCurrItemsToTopSide;
            l_UIItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_SizeZ, "长(cm)",
                l_size.ToString(), "Int");
            _sizeUIItems[l_itemIndex] = l_UIItem;

            l_itemIndex++;
        }

        //Y
        l_size = (int)(Size.x * 100);
        if (_EquipmentData._EditDirOfSize.x == 0)
        {
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null, "宽(cm)", l_size.ToString());
        }
        else
        {
            _toTopSides[l_itemIndex] = _rightToolUIControl.TheCurrItemsToTopSide;
            l_UIItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_SizeX, "宽(cm)",
                l_size.ToString(), "Int");
            _sizeUIItems[l_itemIndex] = l_UIItem;

            l_itemIndex++;
        }

        //Z
        l_size = (int)(Size.y * 100);
        if (_EquipmentData._EditDirOfSize.y == 0)
        {
            _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null, "高(cm)", l_size.ToString());
        }
        else
        {
            _toTopSides[l_itemIndex] = _rightToolUIControl.TheCurrItemsToTopSide;
            l_UIItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleInput, Event_UIEditChange_SizeY, "高(cm)",
                l_size.ToString(), "Int");
            _sizeUIItems[l_itemIndex] = l_UIItem;

            l_itemIndex++;
        }
    }
    protected override void Call_UpdateSizeUIItems()
    {
        // Walks the same z, x, y order as Call_ResetTheSelectedModel_Size, so l_itemIndex lines up
        // with the stored rows.
        int l_itemIndex = 0;
        // The link-dependent directions, as opposed to the configured ones checked below.
        Vector3Int l_dirToEdit = GetTheEditDirOfSize();

        //X
        if (_EquipmentData._EditDirOfSize.z == 1)
        {
            CheckTheModelSize(l_dirToEdit.z, l_itemIndex, Size.z, "长(cm)", Event_UIEditChange_SizeZ, ref _toTopSides[l_itemIndex]);
            l_itemIndex++;
        }

        //Y
        if (_EquipmentData._EditDirOfSize.x == 1)
        {
            CheckTheModelSize(l_dirToEdit.x, l_itemIndex, Size.x, "宽(cm)", Event_UIEditChange_SizeX, ref _toTopSides[l_itemIndex]);
            l_itemIndex++;
        }

        //Z
        if (_EquipmentData._EditDirOfSize.y == 1)
        {
            CheckTheModelSize(l_dirToEdit.y, l_itemIndex, Size.y, "高(cm)", Event_UIEditChange_SizeY, ref _toTopSides[l_itemIndex]);
            l_itemIndex++;
        }
    }
    private void CheckTheModelSize(int t_sizeEditor, int t_itemIndex, float t_size, string t_title, Action<string> t_callBack, ref float t_toTopSide)
    {
        Base_UIEditorItem l_UIItem;
        if (t_sizeEditor == 0)                    //地面不可编辑
        {
            // When the axis is locked but its row is still an input, the input is hidden and a
            // text row is built at the saved offset.
            if (_sizeUIItems[t_itemIndex]._ItemType == RightToolBarControl._UIEditorItemType.titleInput)
            {
                _sizeUIItems[t_itemIndex].gameObject.SetActive(false);
                // Rewinds the toolbar offset so the replacement lands where the hidden row was.
                _rightToolUIControl.TheCurrItemsToTopSide = t_toTopSide;
                int l_size = (int)(t_size * 100);
                l_UIItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleText, null, t_title, l_size.ToString());
                _sizeUIItems[t_itemIndex] = l_UIItem;
            }
        }
        else
        {
            // When the axis is free again but shows text, the reverse swap restores an input row.
            if (_sizeUIItems[t_itemIndex]._ItemType == RightToolBarControl._UIEditorItemType.titleText)
            {
                _sizeUIItems[t_itemIndex].gameObject.SetActive(false);
                _rightToolUIControl.TheCurrItemsToTopSide = t_toTopSide;
                int l_size = (int)(t_size * 100);
                l_UIItem = _rightToolUIControl.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleInput, t_callBack, t_title, l_size.ToString(), "Int");
                _sizeUIItems[t_itemIndex] = l_UIItem;
            }
        }
    }

    /// <summary>
    /// UI改变X尺寸
    /// </summary>
    /// <param name="t_value"></param>
    private void Event_UIEditChange_SizeX(string t_value)
    {
        // The entry is in centimetres and converted to metres; a failed parse gives 0.
        int.TryParse(t_value, out int l_value);
        Vector3 l_newSize = new Vector3(l_value * 0.01f, Size.y, Size.z);
        Call_ResetTheModelSize(l_newSize);
    }
    /// <summary>
    /// UI改变Y尺寸
    /// </summary>
    /// <param name="t_value"></param>
    private void Event_UIEditChange_SizeY(string t_value)
    {
        int.TryParse(t_value, out int l_value);
        Vector3 l_newSize = new Vector3(Size.x, l_value * 0.01f, Size.z);
        Call_ResetTheModelSize(l_newSize);
    }
    /// <summary>
    /// UI改变Z尺寸
    /// </summary>
    /// <param name="t_value"></param>
    private void Event_UIEditChange_SizeZ(string t_value)
    {
        int l_value = 0;
        int.TryParse(t_value, out l_value);
        // For example, "250" becomes 2.5 m, which is ignored if it is below the default length
        // while z is editable.
        Vector3 l_newSize = new Vector3(Size.x, Size.y, l_value * 0.01f);
        Call_ResetTheModelSize(l_newSize);
    }
    #endregion
    //---------------------------------------------------------------------------------------------------------------------
}
