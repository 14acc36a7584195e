/*
 * Holds one placed scene model: its GameObject, data, size and selection flag. Initialized links
 * it to its manager and hooks pointer events on each configured collider. The config methods write
 * and read its transform and size as ten integers in thousandths. Subclasses fill the
 * selected-model UI hooks. Hovering swaps layers through the manager, and a click raises
 * SwitchSelectedModel with the model itself.
 */
using EditorMode.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 场景中放置的一个模型：对象、编号、类型、配置数据与尺寸
/// </summary>
public class BaseModel
{
    public GameObject selfObj;
    public int _ID;
    public string uid;
    public bool _IsSelected;
    public ModelType _ModelType;
    public ModelData _ModelData;
    public Vector3 Size { get; set; }

    public BaseModelManager _modelManager;

    /// <summary>
    /// 模型初始化：尺寸取默认尺寸，碰撞盒绑定鼠标进入、离开与点击
    /// </summary>
    public virtual void Initialized(BaseModelManager t_modelMgr, GameObject obj, ModelData t_modelData)
    {
        _modelManager = t_modelMgr;
        selfObj = obj;
        _ModelData = t_modelData;
        _ModelType = ModelType.model;
        // Size starts at the default size, which Call_ResetTheModelSize maps to scale 1;
        // localScale itself is not set here.
        Size = t_modelData._DefaultSize;
        // Without colliders the model gets no pointer events, so it cannot be hovered or clicked.
        if (t_modelData._Colliders == null) return;
        foreach (Collider t_collider in t_modelData._Colliders)
        {
            Singleton<EventManager>.Instance.ResetTheEventTrigger(t_collider.gameObject, EventTriggerType.PointerEnter, Event_MouseEnter);
            Singleton<EventManager>.Instance.ResetTheEventTrigger(t_collider.gameObject, EventTriggerType.PointerExit, Event_MouseExit);
            Singleton<EventManager>.Instance.ResetTheEventTrigger(t_collider.gameObject, EventTriggerType.PointerClick, Event_MouseClick);
        }
    }

    public void SetUID(string t_uid)
    {
        uid = t_uid;
    }

    public bool IsTheModel(string t_modelName)
    {
        return _ModelData._Name == t_modelName;
    }

    /// <summary>
    /// 读取配置数据（位置3、旋转4、尺寸3，均为千分之一）设置模型，返回读取的个数
    /// </summary>
    public virtual int ReadTheConfigDataAndSetTheModel(int[] t_modelData)
    {
        // The array needs at least ten entries. Stored values are thousandths: 1500 becomes 1.5.
        selfObj.transform.position = new Vector3(t_modelData[0], t_modelData[1], t_modelData[2]) * 0.001f;
        // The quaternion is used as stored, so it matches the saved rotation only to about 0.001
        // per component.
        selfObj.transform.rotation = new Quaternion(t_modelData[3] * 0.001f, t_modelData[4] * 0.001f, t_modelData[5] * 0.001f, t_modelData[6] * 0.001f);
        Call_ResetTheModelSize(new Vector3(t_modelData[7], t_modelData[8], t_modelData[9]) * 0.001f);
        return 10;
    }

    public virtual int[] GetTheConfigDataFromTheModel()
    {
        Vector3 t_pos = selfObj.transform.position;
        Quaternion t_rot = selfObj.transform.rotation;
        // The cast truncates toward zero: 1.2345 saves as 1234. The order matches
        // ReadTheConfigDataAndSetTheModel.
        return new int[]
        {
            (int)(t_pos.x * 1000), (int)(t_pos.y * 1000), (int)(t_pos.z * 1000),
            (int)(t_rot.x * 1000), (int)(t_rot.y * 1000), (int)(t_rot.z * 1000), (int)(t_rot.w * 1000),
            (int)(Size.x * 1000), (int)(Size.y * 1000), (int)(Size.z * 1000)
        };
    }

    /// <summary>
    /// 按默认尺寸的比例缩放模型
    /// </summary>
    public virtual void Call_ResetTheModelSize(Vector3 t_newSize)
    {
        Size = t_newSize;
        Vector3 t_default = _ModelData._DefaultSize;
        // Scale is the new size over the default size per axis: a default of 2,1,1 and a new size
        // of 4,1,0.5 give scale 2,1,0.5.
        selfObj.transform.localScale = new Vector3(t_newSize.x / t_default.x, t_newSize.y / t_default.y, t_newSize.z / t_default.z);
    }

    /// <summary>
    /// 清除模型：场景对象随之销毁
    /// </summary>
    public virtual void Call_ClearTheModelsInfo()
    {
        _IsSelected = false;
        // Destroy takes effect at the end of the frame, and selfObj still points at the destroyed
        // object.
        Object.Destroy(selfObj);
    }

    /// <summary>
    /// 选中该模型时，在右侧工具栏填入它的属性
    /// </summary>
    public virtual void Call_OnSelectedTheModel(RightToolBarControl t_rightToolUI)
    {
        Call_ResetTheSelectedModel_Size(t_rightToolUI);
    }

    /// <summary>
    /// 选中期间每个固定帧刷新属性
    /// </summary>
    public virtual void Call_UpdateTheSelectedModel()
    {
        Call_UpdateSizeUIItems();
    }

    protected virtual void Call_ResetTheSelectedModel_Size(RightToolBarControl t_rightToolUI) { }

    protected virtual void Call_UpdateSizeUIItems() { }

    #region 鼠标事件
    /// <summary>
    /// 未选中的模型在鼠标进入时以描边层高亮
    /// </summary>
    public void Event_MouseEnter(BaseEventData eventData)
    {
        // Selected models keep their layer on enter and exit.
        if (!_IsSelected) _modelManager.SetModelObjLayerMask(selfObj, LayerMask.NameToLayer("Outline"));
    }

    public void Event_MouseExit(BaseEventData eventData)
    {
        if (!_IsSelected) _modelManager.SetModelObjLayerMask(selfObj, _modelManager.modelLayer);
    }

    private void Event_MouseClick(BaseEventData eventData)
    {
        // A click does not select directly. It raises SwitchSelectedModel with this model and
        // leaves selection to the event's handler.
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.SwitchSelectedModel, this);
    }
    #endregion
}
