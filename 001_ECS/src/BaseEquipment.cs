/*
 * Holds the editable state of one placed piece of equipment: its config data, its connection
 * points, its running speed and its motion object. Initialized builds one unlinked interface per
 * configured transform and then hands itself to the motion object. Size edits turn a size in
 * metres into a local scale relative to the default size. The config round trip packs position,
 * rotation, size and speed into eleven integers scaled by 1000.
 */
using EditorMode.UI;
using UnityEngine;

/// <summary>
/// 装备的基类
/// </summary>
public class BaseEquipment : BaseModel
{
    /// <summary>
    /// Source of the interface transforms, edit directions and default size. It is assigned in
    /// Initialized, and every other method here reads it.
    /// </summary>
    public EquipmentData _EquipmentData;

    public ModelInterface[] interfaces = null;            //设备的接口

    public BaseEquipmentMotion _EquipmentMotion;          //装备的运动

    public float _runningSpeed = 4;                       //运行速度

    /// <summary>
    /// 模型初始化
    /// </summary>
    public virtual void Initialized(BaseModelManager t_modelMgr, GameObject obj,EquipmentData t_equipmentData)
    {
        base.Initialized(t_modelMgr, obj, t_equipmentData);

        _EquipmentData = t_equipmentData;

        //初始化接口
        interfaces = new ModelInterface[_EquipmentData._InterfaceObjs.Length];

        for (int i = 0; i < interfaces.Length; i++)
        {
            // Every interface starts unlinked. The subclass edit-direction check treats a null
            // linkInterface as a free end.
            ModelInterface l_interface = new ModelInterface()     // 装备全部双面接口
            {
                interfaceTrans = _EquipmentData._InterfaceObjs[i],
                selfModel = this,
                linkInterface = null
            };
            interfaces[i] = l_interface;
        }

        _ModelType = ModelType.equipment;

        // This hook runs before the motion is set up. The double-interface subclass uses it to
        // size its size-row arrays.
        OnInitializedTheSelectedEquipment();

        // The motion is initialised last and reads Size.y for its height offset. _EquipmentMotion
        // must already be assigned, because it is dereferenced here.
        _EquipmentMotion.OnInitializedMotion(this);
    }

    /// <summary>
    /// 解除所有接口绑定
    /// </summary>
    public void UnbindAllTheInterface()
    {
        for (int i = 0; i < interfaces.Length; i++)
        {
            Singleton<ModelInterfaceManager>.Instance.UnBindModelInterface(interfaces[i]);
        }
    }

    /// <summary>
    /// 获取当前设备可编辑的方向
    /// </summary>
    public virtual Vector3Int GetTheEditDirOfSize()
    {
        return _EquipmentData._EditDirOfSize;
    }
    /// <summary>
    /// Always returns the configured directions, unlike the virtual GetTheEditDirOfSize, which a
    /// subclass may narrow by link state.
    /// </summary>
    public Vector3Int GetTheDefaultEditDirOfSize()
    {
        return _EquipmentData._EditDirOfSize;
    }

    public override void Call_ClearTheModelsInfo()
    {
        base.Call_ClearTheModelsInfo();
        if (interfaces != null)
        {
            // After this, interfaces is null, so UnbindAllTheInterface and any interface indexing
            // must not run on a cleared model.
            interfaces = null;
        }
    }
    public override void Call_ResetTheModelSize(Vector3 t_newSize)
    {
        // Scale is 1 plus the relative growth, counted only on editable axes. With default
        // (2,1,1), edit dir (1,0,0) and new size (3,1,1): the ratio is (1.5,1,1), minus one gives
        // (0.5,0,0), the mask keeps (0.5,0,0), and the scale becomes (1.5,1,1).
        Vector3 l_diffScale = t_newSize;
        l_diffScale.x /= _EquipmentData._DefaultSize.x;
        l_diffScale.y /= _EquipmentData._DefaultSize.y;
        l_diffScale.z /= _EquipmentData._DefaultSize.z;
        l_diffScale -= Vector3.one;
        l_diffScale.x *= _EquipmentData._EditDirOfSize.x;
        l_diffScale.y *= _EquipmentData._EditDirOfSize.y;
        l_diffScale.z *= _EquipmentData._EditDirOfSize.z;

        // Size keeps the requested metres even on axes whose scale stays at 1.
        Size = t_newSize;
        selfObj.transform.localScale = l_diffScale + Vector3.one;
    }

    /// <summary>
    /// 读取配置表数据设置模型
    /// </summary>
    public virtual int ReadTheConfigDataAndSetTheModel(int[] t_modelData)
    {
        // Reads eleven values in the order position xyz, rotation xyzw, size xyz, speed, each
        // divided by 1000. This matches GetTheConfigDataFromTheModel. It returns the count
        // consumed so an override can continue reading from that offset.
        int index = 0;

        //位置
        Vector3 l_tempPos = Vector3.zero;
        l_tempPos.x = t_modelData[index] * 0.001f;
        index++;
        l_tempPos.y = t_modelData[index] * 0.001f;
        index++;
        l_tempPos.z = t_modelData[index] * 0.001f;
        index++;
        selfObj.transform.position = l_tempPos;

        //旋转值
        Quaternion l_tempRot = Quaternion.identity;
        l_tempRot.x = t_modelData[index] * 0.001f;
        index++;
        l_tempRot.y = t_modelData[index] * 0.001f;
        index++;
        l_tempRot.z = t_modelData[index] * 0.001f;
        index++;
        l_tempRot.w = t_modelData[index] * 0.001f;
        index++;
        // Components come back with 0.001 precision, so the rotation is close to the saved one but
        // not exact.
        selfObj.transform.rotation = l_tempRot;

        //尺寸
        Vector3 l_lScale = Vector3.zero;                                           //创建一个的三维坐标来记录档案里该模型的缩放大小
        l_lScale.x = t_modelData[index] * 0.001f;
        index++;
        l_lScale.y = t_modelData[index] * 0.001f;
        index++;
        l_lScale.z = t_modelData[index] * 0.001f;
        index++;
        // Goes through the virtual reset, so subclass size rules apply to loaded sizes too.
        Call_ResetTheModelSize(l_lScale);

        //运行速度
        _runningSpeed = t_modelData[index] * 0.001f;
        index++;

        return index;
    }

    /// <summary>
    /// 从模型中获取要录入配置表当中的数据
    /// </summary>
    public virtual int[] GetTheConfigDataFromTheModel()
    {
        // The (int) cast truncates toward zero. For example, 1.2345 m is stored as 1234 and read
        // back as 1.234.
        int[] l_modelData_Goods = new int[11];

        //位置
        l_modelData_Goods[0] = (int)(selfObj.transform.position.x * 1000);                 //世界坐标X
        l_modelData_Goods[1] = (int)(selfObj.transform.position.y * 1000);                 //世界坐标Y
        l_modelData_Goods[2] = (int)(selfObj.transform.position.z * 1000);                 //世界坐标Z
        //旋转值
        l_modelData_Goods[3] = (int)(selfObj.transform.rotation.x * 1000);                 //旋转值
        l_modelData_Goods[4] = (int)(selfObj.transform.rotation.y * 1000);                 //旋转值
        l_modelData_Goods[5] = (int)(selfObj.transform.rotation.z * 1000);                 //旋转值
        l_modelData_Goods[6] = (int)(selfObj.transform.rotation.w * 1000);                 //旋转值
        //尺寸
        l_modelData_Goods[7] = (int)(Size.x * 1000);            //尺寸
        l_modelData_Goods[8] = (int)(Size.y * 1000);            //尺寸
        l_modelData_Goods[9] = (int)(Size.z * 1000);            //尺寸
        //运行速度
        l_modelData_Goods[10] = (int)(_runningSpeed * 1000);        //运行速度

        return l_modelData_Goods;
    }

    /// <summary>
    /// 初始化刚选择的装备
    /// </summary>
    protected virtual void OnInitializedTheSelectedEquipment() { }

    public override void Call_OnSelectedTheModel(RightToolBarControl t_rightToolUI)
    {
        base.Call_OnSelectedTheModel(t_rightToolUI);
        Call_ResetTheSelectedModel_Other(t_rightToolUI);
    }
    protected virtual void Call_ResetTheSelectedModel_Other(RightToolBarControl t_rightToolUI)
    {
        t_rightToolUI.AddTheUIItemToRightToolsBar(RightToolBarControl._UIEditorItemType.titleInputText, Event_UIEditChange_RunningSpeed, "运行速度",
            _runningSpeed.ToString(), "Int", "m/s");
    }

    #region UI事件
    private void Event_UIEditChange_RunningSpeed(string t_value)
    {
        // On a failed parse, TryParse writes 0 into _runningSpeed. The speed is copied to goods
        // only as they enter.
        float.TryParse(t_value, out _runningSpeed);
    }
    #endregion
}
