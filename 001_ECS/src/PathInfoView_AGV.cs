/*
 * Shows and edits one AGV motion path: its type, its name, a hide-at-end choice, and the names of
 * the first three entities on the path. OnEnter binds a path model, and every subscription made
 * for that model lives in _disposable, which is cleared when the next model is bound. The model's
 * _Editor flag drives the panel. Setting it true unlocks the name field and toggles and swaps the
 * edit button for the save/cancel group. Setting it false reverses this. OnClickEditorBtn puts the
 * path into editing, and the save and cancel handlers leave it through
 * ExitTheEditorStateOfMotionPath with true or false. OnEnter must run before the button handlers,
 * which do nothing or rely on a bound model.
 */
using ECS;
using EnhancedUI.EnhancedScroller;
using MotionPathInfo = ECS.MotionSimulationSystem.MotionPathInfo;
using MotionSimulationSystem = ECS.MotionSimulationSystem;
 
 
 
 
using UI.UIEvents;
using UniRx; using UnityEngine;
using UnityEngine.UI; using SyvoZo;
using TMPro; using DG.Tweening;
 
 
public class PathInfoView_AGV : MonoBehaviour, IController
{
    //-------------------------------------------------Param-------------------------------------------------
    [SerializeField] private TextMeshProUGUI typeTmp;
    [SerializeField] private TMP_InputField nameInputField;
    [SerializeField] private Toggle disposeTog;
    [SerializeField] private Toggle noTog;
    [SerializeField] private GameObject editorBtnParent;
    [SerializeField] private Button editorBtn;
    
    [SerializeField] private TextMeshProUGUI curentGoodsPos;
    [SerializeField] private TextMeshProUGUI putGoodsPos;
    [SerializeField] private TextMeshProUGUI AGV;

    /// <summary>
    /// Hide-at-end choice made with the toggles. It reaches the model only in OnClickSaveBtn.
    /// </summary>
    private bool _disGoodFlag = true;
    private MotionPathInfo _curModel;
    /// <summary>
    /// Holds the subscriptions to the current model. They are cleared on OnEnter so a previous path
    /// no longer updates this panel.
    /// </summary>
    private CompositeDisposable _disposable= new CompositeDisposable();


    private void Awake()
    {
        // A project-wide save goes through OnClickSaveBtn, whose guards make it do nothing unless
        // a bound path is in edit mode.
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.SaveTheProject, (_) => { OnClickSaveBtn(); });
        // The two toggles work as a pair. Only a toggle turning on changes the flag, so turning
        // one off has no effect by itself.
        disposeTog.OnValueChangedAsObservable().Where(isOn => isOn == true).Subscribe((_) => { _disGoodFlag = true; }).AddTo(this);
        noTog.OnValueChangedAsObservable().Where(isOn => isOn == true).Subscribe((_) => { _disGoodFlag = false; }).AddTo(this);

        // 输入框重命名
        nameInputField.onEndEdit.AddListener((newValue) =>
        {
            // An empty name is refused. The model's name is put back when it has one, otherwise
            // the field stays empty.
            if (string.IsNullOrEmpty(newValue))
            {
                this.SendMsgTipCom(20057, ShowStyleEnum.showInLeft);
                if (!string.IsNullOrEmpty(_curModel._PathName.Value))
                {
                    nameInputField.text = _curModel._PathName.Value;
                }
                return;
            }

            // This only warns when the name is taken by another path. The name itself is written
            // to the model in OnClickSaveBtn.
            bool exists = Coordinator.Instance.GetSystem<MotionSimulationSystem>().IsExistsOfTheMotionPathName(newValue);
            if (exists == true && _curModel._PathName.Value != newValue) 
            { this.SendMsgTipCom(20058, ShowStyleEnum.showInLeft); return; }
        }
        );
        // Name field and toggles start locked and grey until edit mode is entered.
        SetCommentEnable(false);
    }
    public void OnEnter(MotionPathInfo model)
    {
        editorBtn.Show();

        // Switching to another path while the previous one is being edited ends that edit without
        // saving (false).
        if (_curModel != null && _curModel._Editor.Value == true)
        {
            // 退出上一项编辑模式
            _curModel._Editor.Value = false;
            Coordinator.Instance.GetSystem<MotionSimulationSystem>().ExitTheEditorStateOfMotionPath(false);
        }

        _curModel = model;
        // Clear before subscribing, so only the new model's observers remain.
        _disposable.Clear();

        UpdateUI();

        // 编辑状态变化
        _curModel._Editor.Subscribe((a) =>
        {
            if (a == true)
            {
                SetCommentEnable(true);
                this.SendEvent<OnSimPathOrCameraPathEditorEvent>();
                editorBtnParent.Show();
                editorBtn.Hide();
            }
            else
            {
                SetCommentEnable(false);
                editorBtnParent.Hide();
                editorBtn.Show();
            }
        }).AddTo(_disposable);

        // 路径实体变化
        _curModel._PathEntityIDs.ObserveAdd().Subscribe(_ => { SetEntityName(); }).AddTo(_disposable);
        _curModel._PathEntityIDs.ObserveCountChanged().Subscribe(_ => { SetEntityName(); }).AddTo(_disposable);
        _curModel._PathEntityIDs.ObserveMove().Subscribe(_ => { SetEntityName(); }).AddTo(_disposable);
        _curModel._PathEntityIDs.ObserveReplace().Subscribe(_ => { SetEntityName(); }).AddTo(_disposable);
        _curModel._PathEntityIDs.ObserveReset().Subscribe(_ => { SetEntityName(); }).AddTo(_disposable);

        // 观察子物体的Selected 属性变化，未被选中时隐藏弹窗
        _curModel._Selected.Where(a => a == false).Subscribe((_)=>{
            this.Hide();
            nameInputField.text = string.Empty;
            nameInputField.interactable = false;
            curentGoodsPos.text = "--";
            putGoodsPos.text = "--";
        }).AddTo(_disposable);

        editorBtn.interactable = true;
        // The fields are locked again after binding, so a newly entered path starts out not
        // editable.
        SetCommentEnable(false);

    }

    /// <summary>
    /// 显示当前路径信息
    /// </summary>
    public void SetEntityName()
    {
        // Index 0 feeds the current-goods label, index 1 the AGV label and index 2 the put-goods
        // label. For example, a list of two IDs fills the current-goods and AGV labels and shows
        // "--" for put-goods.
        if (_curModel._PathEntityIDs != null && _curModel._PathEntityIDs.Count > 0)
        {
            Entity entity = Coordinator.Instance.GetTheEntity(_curModel._PathEntityIDs[0]);
            curentGoodsPos.text = entity.modelName.Value;
        }
        else{ curentGoodsPos.text = "--"; }

        if (_curModel._PathEntityIDs != null && _curModel._PathEntityIDs.Count >= 3)
        {
            Entity entity = Coordinator.Instance.GetTheEntity(_curModel._PathEntityIDs[2]);
            putGoodsPos.text = entity.modelName.Value;
        }
        else{putGoodsPos.text = "--"; }

        if (_curModel._PathEntityIDs != null && _curModel._PathEntityIDs.Count > 1)
        {
            Entity entity = Coordinator.Instance.GetTheEntity(_curModel._PathEntityIDs[1]);
            AGV.text = entity.modelName.Value;
        }
        else{AGV.text = "--"; }
    }

    public MotionPathInfo GetCurModel() { return _curModel; }

    private void UpdateUI()
    {
        if (_curModel == null) return;

        typeTmp.text = _curModel._PathType.ToString();
        nameInputField.text = _curModel._PathName.Value;

        // 显示工位名
        SetEntityName();

        // Turning a toggle on here goes through the Awake subscriptions, so _disGoodFlag follows
        // the model when the toggle state actually changes.
        if (_curModel._IsHideInEnd == true) disposeTog.isOn = true; else noTog.isOn = true;
    }

    private void SetCommentEnable(bool value)
    {
        // Green when editable, grey when locked. The label texts are found by breadth-first name
        // search, NameText beside the input field and TogTitleText under this panel.
        var color = value == true ? "#00A43D".HexToColor() : "#CFCFCF".HexToColor();        // 字体颜色吧
        nameInputField.interactable = value;
        nameInputField.transform.parent.FindComponent_BFS<TextMeshProUGUI>("NameText").color = color;
        disposeTog.interactable = value;
        noTog.interactable = value;
        transform.FindComponent_BFS<TextMeshProUGUI>("TogTitleText").color = color;

    }

    /// <summary>
    /// While the save/cancel group is showing, the path is still in edit mode, so leaving discards
    /// the unsaved edit first.
    /// </summary>
    public void OnExit()
    {
        // AGV 只有这两种状态
        if (editorBtnParent.activeSelf==true)
        {
            Coordinator.Instance.GetSystem<MotionSimulationSystem>().ExitTheEditorStateOfMotionPath(false);    // 没保存
            _curModel._Editor.Value = false;
            editorBtnParent.Hide();
        }
        // With no model bound, later OnClickEditorBtn and OnClickSaveBtn calls return at their
        // null checks.
        _curModel = null;
        this.SendEvent<OnSimPathOrCameraPathEditorEvent>(new OnSimPathOrCameraPathEditorEvent { IsOn = false});

        editorBtn.interactable = false;
        nameInputField.text =string.Empty;
        nameInputField.interactable = false;
    }

    /// <summary>
    /// 取消编辑按钮
    /// </summary>
    public void OnClickCancelBtn()
    {
        // 退出编辑路径模式
        Coordinator.Instance.GetSystem<MotionSimulationSystem>().ExitTheEditorStateOfMotionPath(false);
        // Clearing _Editor relocks the fields through the OnEnter subscription. UpdateUI then puts
        // back the model's name and hide-at-end toggle over anything typed.
        _curModel._Editor.Value = false;

        this.SendEvent<OnSimPathOrCameraPathEditorEvent>(new OnSimPathOrCameraPathEditorEvent { IsOn = false});

        UpdateUI();

    }


    public void OnClickEditorBtn()
    {
        if (_curModel == null) return;

        // Editing is refused while all paths are playing, or while this path is playing.
        if (this.SendQuery<bool>(new QueryAPI.QueryPlayAllPathState()).Result == true)
        {
            this.SendMsgTipCom(20059, ShowStyleEnum.showInLeft);
            return;
        }

        if (_curModel._Playing.Value == true)
        {
            this.SendMsgTipCom(20146, ShowStyleEnum.showInLeft);
            return;
        }
        // The flag is set first, which unlocks the fields and sends the editor event. After that
        // the system enters editing for this path by name.
        _curModel._Editor.Value = true;
        Coordinator.Instance.GetSystem<MotionSimulationSystem>().EditorTheMotionPath(_curModel._PathName.Value);
    }

    /// <summary>
    /// 保存路径编辑界面
    /// </summary>
    public void OnClickSaveBtn()
    {
        if (_curModel == null) return;
        if (string.IsNullOrEmpty(_curModel._PathName.Value) == true) return;
        if (_curModel._Editor.Value == false) return;
        MotionSimulationSystem motionSimulationSystem = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        if (motionSimulationSystem == null) return;
        // The rename applies only if the typed name differs, is not empty and is not taken. A
        // taken name gets a tip, but the save still finishes under the old name.
        if (_curModel._PathName.Value.Equals(nameInputField.text) == false && string.IsNullOrEmpty(nameInputField.text) == false)
        {
            if (motionSimulationSystem.IsExistsOfTheMotionPathName(nameInputField.text) == false)
                _curModel._PathName.Value = nameInputField.text;
            else {this.SendMsgTipCom(20147, ShowStyleEnum.showInLeft); }

        }
        // The hide-at-end choice is stored. The system then leaves edit mode keeping the changes
        // (true), and clearing _Editor relocks the panel.
        _curModel._IsHideInEnd = _disGoodFlag;
        this.SendMsgTipCom(20006, ShowStyleEnum.Default);
        motionSimulationSystem.ExitTheEditorStateOfMotionPath(true);
        _curModel._Editor.Value = false;
        this.SendEvent<OnSimPathOrCameraPathEditorEvent>(new OnSimPathOrCameraPathEditorEvent { IsOn = false});


    }
    public IArchitecture GetArchitecture() => SyvoZo.Architecture<UIArch>.Interface;
}
