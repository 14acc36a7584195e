/*
 * Edits one motion path's settings: its name, loading rate, goods type and whether goods are
 * hidden at the end. OnEnter binds a path and subscribes to its edit and selection state.
 * OnClickEditorBtn starts editing, and OnClickSaveBtn validates the fields and writes them back
 * before leaving edit mode, while cancel and OnExit leave edit mode without saving. The model's
 * edit flag drives the panel's look, so the buttons mostly flip that flag and notify
 * MotionSimulationSystem. A project-save event also runs the save path.
 */
using System;
using ECS;
using SyvoZo;
using TMPro;
using UI.UIEvents;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 轨迹栏目View
/// </summary>
public class PathInfoView : MonoBehaviour, IController
{
    [SerializeField] private TextMeshProUGUI typeTmp;
    [SerializeField] private TMP_InputField nameInputField;
    [SerializeField] private Vector3ItemNode speedNode;
    [SerializeField] private Vector3ItemNode goodRateNode;
    [SerializeField] private TMP_Dropdown goodTypeDropdown;
    [SerializeField] private Toggle disposeTog;
    [SerializeField] private Toggle noTog;
    [SerializeField] private GameObject editorBtnParent;
    [SerializeField] private Button editorBtn;
    [SerializeField] private ChosePalletTypeView chosePalletTypeView;

    /// <summary>
    /// The path being shown. It is null between OnExit and the next OnEnter, and each click handler
    /// returns early when it is null.
    /// </summary>
    private MotionSimulationSystem.MotionPathInfo _curModel;
    /// <summary>
    /// Holds which end-of-path toggle was last turned on: true to dispose of goods, false to keep
    /// them. It is copied into the model only on save.
    /// </summary>
    private bool _disGoodFlag = true;
    /// <summary>
    /// Holds the subscriptions to the current model. They are cleared on each OnEnter, so an
    /// earlier path's changes stop driving this panel.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    private void Awake()
    {
        // A project save runs the same checks as the save button, so it writes nothing unless a
        // path is in edit mode.
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.SaveTheProject, _ => { OnClickSaveBtn(); });

        disposeTog.OnValueChangedAsObservable()
            .Where(isOn => isOn)
            .Subscribe(_ => { _disGoodFlag = true; }).AddTo(this);
        noTog.OnValueChangedAsObservable()
            .Where(isOn => isOn)
            .Subscribe(_ => { _disGoodFlag = false; }).AddTo(this);
        nameInputField.onEndEdit.AddListener(newValue =>
        {
            // An empty name is refused with a tip, and the field goes back to the model's name
            // unless that name is empty too.
            if (string.IsNullOrEmpty(newValue))
            {
                this.SendMsgTipCom(20057);
                if (!string.IsNullOrEmpty(_curModel._PathName.Value))
                {
                    nameInputField.text = _curModel._PathName.Value;
                }

                return;
            }

            // A name used by another path is refused and reverted, but typing the path's own
            // current name is allowed. A valid name stays only in the field until it is saved.
            if (Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
                    .IsExistsOfTheMotionPathName(newValue) && _curModel._PathName.Value != newValue)
            {
                this.SendMsgTipCom(20058);
                nameInputField.text = _curModel._PathName.Value;
            }
        });
        var dt = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models);
        if (dt != null)
        {
            goodTypeDropdown.ClearOptions();
            var options = new System.Collections.Generic.List<TMP_Dropdown.OptionData>();
            // Each model-table row whose TYPE is goods becomes one dropdown option, labelled with
            // the row's third column.
            var curData = dt.Select("TYPE = 'goods'");
            for (int i = 0; i < curData.Length; i++)
            {
                options.Add(new TMP_Dropdown.OptionData()
                {
                    text = curData[i][2].ToString()
                });
            }

            goodTypeDropdown.AddOptions(options);
        }

        goodRateNode.OnInit(false, -1, -1);
        SetCommentEnable(false);
    }

    /// <summary>
    /// 进入该栏目
    /// </summary>
    public void OnEnter(MotionSimulationSystem.MotionPathInfo model)
    {
        editorBtn.Show();
        //当前路径正在编辑状态，先退出编辑状态
        if (_curModel != null && _curModel._Editor.Value)
        {
            // Passing false is the non-saving exit; the save path passes true instead.
            _curModel._Editor.Value = false;
            Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
                .ExitTheEditorStateOfMotionPath(false);
        }

        _curModel = model;
        _disposable.Clear();
        UpdateUI();

        // When edit mode turns on, the fields unlock with green labels, the edit event is sent,
        // and editorBtnParent is shown in place of editorBtn. When it turns off, all of this is
        // reversed.
        _curModel._Editor.Subscribe(a =>
        {
            if (a)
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


        // When the path is deselected, the panel hides itself, then clears and locks its fields
        // and the pallet list.
        _curModel._Selected.Where(a => !a).Subscribe(_ =>
        {
            this.Hide();
            nameInputField.text = String.Empty;
            nameInputField.interactable = false;
            goodRateNode.SetData("");
            chosePalletTypeView.SetIntractable(false);
            chosePalletTypeView.ClearUI();
        }).AddTo(_disposable);


        editorBtn.interactable = true;
        SetCommentEnable(false);
        // The pallet list gets this path, with SetPalletName as its pick callback, and stays
        // locked until editing starts.
        chosePalletTypeView.OnInit(model, SetPalletName);
        chosePalletTypeView.SetIntractable(false);
    }


    void SetPalletName(string palletName)
    {
        // A pallet pick writes the goods name, and the system's default size for it, into the
        // model at once, before any save.
        _curModel._GoodsName = palletName;
        var sizeValue = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
            .GetTheGoodsDefaultSize(palletName);
        _curModel._GoodsSize.Value = sizeValue;
    }


    /// <summary>
    /// 获取当前栏目所处的数据模型
    /// </summary>
    /// <returns></returns>
    public MotionSimulationSystem.MotionPathInfo GetCurModel()
    {
        return _curModel;
    }


    /// <summary>
    /// 更新UI
    /// </summary>
    private void UpdateUI()
    {
        if (_curModel == null)
        {
            return;
        }

        typeTmp.text = _curModel._PathType.ToString();
        nameInputField.text = _curModel._PathName.Value;
        goodRateNode.SetData(_curModel._LoadingHZ.ToString());
        // Turning a toggle on fires its subscription from Awake, which copies the model's choice
        // into _disGoodFlag whenever this changes the toggle's value.
        if (_curModel._IsHideInEnd)
        {
            disposeTog.isOn = true;
        }
        else
        {
            noTog.isOn = true;
        }
    }

    private void SetCommentEnable(bool value)
    {
        // Enabled fields get green labels and disabled ones grey. Labels are found by name with a
        // breadth-first search below each control or its parent.
        var color = value ? HexConverter.HexToColor("#00A43D") : HexConverter.HexToColor("#CFCFCF");
        nameInputField.interactable = value;
        nameInputField.transform.parent.FindComponent_BFS<TextMeshProUGUI>("NameText").color = color;
        goodTypeDropdown.interactable = value;
        goodTypeDropdown.transform.FindComponent_BFS<TextMeshProUGUI>("NameText").color = color;
        disposeTog.interactable = value;
        noTog.interactable = value;
        transform.FindComponent_BFS<TextMeshProUGUI>("TogTitleText").color = color;

        speedNode.Interactable(value);
        speedNode.transform.parent.FindComponent_BFS<TextMeshProUGUI>("NameText").color = color;

        goodRateNode.Interactable(value);
        goodRateNode.OnInit(value, -1, -1);
        goodRateNode.transform.parent.FindComponent_BFS<TextMeshProUGUI>("NameText").color = color;
    }

    /// <summary>
    /// 退出该栏目
    /// </summary>
    public void OnExit()
    {
        // The editorBtnParent group is visible only while editing, so here it serves as the edit
        // flag for leaving edit mode without saving.
        if (editorBtnParent.activeSelf)
        {
            Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
                .ExitTheEditorStateOfMotionPath(false);
            _curModel._Editor.Value = false;
            editorBtnParent.Hide();
        }

        _curModel = null;
        this.SendEvent<OnSimPathOrCameraPathEditorEvent>(new OnSimPathOrCameraPathEditorEvent() { IsOn = false });
        nameInputField.text = String.Empty;
        nameInputField.interactable = false;
        goodRateNode.SetData("");
        chosePalletTypeView.SetIntractable(false);
        chosePalletTypeView.ClearUI();
    }

    /// <summary>
    /// 取消编辑按钮点击事件
    /// </summary>
    public void OnClickCancelBtn()
    {
        if (_curModel == null)
        {
            return;
        }

        // Cancel leaves edit mode without saving, and UpdateUI then puts the model's stored name,
        // rate and end choice back into the fields.
        Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().ExitTheEditorStateOfMotionPath(false);
        _curModel._Editor.Value = false;
        this.SendEvent<OnSimPathOrCameraPathEditorEvent>(new OnSimPathOrCameraPathEditorEvent() { IsOn = false });
        chosePalletTypeView.SetIntractable(false);
        UpdateUI();
    }

    /// <summary>
    /// 编辑路径按钮点击事件
    /// </summary>
    public void OnClickEditorBtn()
    {
        if (_curModel == null)
        {
            return;
        }

        // Editing is refused with a tip while the play-all query reports true, or while this path
        // itself is playing.
        if (this.SendQuery(new QueryAPI.QueryPlayAllPathState()).Result)
        {
            this.SendMsgTipCom(20059);
            return;
        }

        if (_curModel._Playing.Value)
        {
            this.SendMsgTipCom(20146);
            return;
        }

        // Setting the flag runs the edit-mode subscription from OnEnter, which unlocks the fields
        // and swaps the buttons.
        _curModel._Editor.Value = true;

        Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
            .EditorTheMotionPath(_curModel?._PathName.Value);
        chosePalletTypeView.SetIntractable(true);
    }

    /// <summary>
    /// 保存路径按钮点击事件
    /// </summary>
    public void OnClickSaveBtn()
    {
        if (_curModel == null)
        {
            return;
        }

        // These checks return silently, so a project save with no path in edit mode does nothing.
        if (string.IsNullOrEmpty(_curModel._PathName.Value))
        {
            return;
        }

        if (!_curModel._Editor.Value)
        {
            return;
        }

        MotionSimulationSystem system = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
        if (system == null)
        {
            return;
        }

        // A changed, non-empty name is checked against the other paths. A clash shows a tip and
        // aborts the whole save, leaving edit mode on.
        if (!_curModel._PathName.Value.Equals(nameInputField.text) && !string.IsNullOrEmpty(nameInputField.text))
        {
            //保存时，添加路径名重复判断
            if (!system.IsExistsOfTheMotionPathName(nameInputField.text))
            {
                _curModel._PathName.Value = nameInputField.text;
                Debug.Log(nameInputField.text + " 保存成功");
            }
            else
            {
                this.SendMsgTipCom(20147);
                Debug.Log(nameInputField.text + " 保存失败,路径名称重复");
                return;
            }
        }

        // Saving also needs a chosen pallet; without one, a tip shows and edit mode stays on.
        if (string.IsNullOrEmpty(chosePalletTypeView.GetChoseModelName()))
        {
            this.SendMsgTipCom(20148);
            return;
        }


        _curModel._IsHideInEnd = _disGoodFlag;
        _curModel._LoadingHZ = goodRateNode.GetData();
        _curModel._PathName.Value = nameInputField.text;
        _curModel._GoodsName = chosePalletTypeView.GetChoseModelName();
        var goodsSize = chosePalletTypeView.GetChoseModelSize();
        // Each axis of the chosen size is truncated toward zero, so 12.7 becomes 12.
        _curModel._GoodsSize.Value = new Vector3Int((int)goodsSize.x, (int)goodsSize.y, (int)goodsSize.z);
        this.SendMsgTipCom(20006, ShowStyleEnum.Informative);
        // Passing true keeps the edits in the system, unlike the false used by cancel and exit.
        system.ExitTheEditorStateOfMotionPath(true);
        _curModel._Editor.Value = false;
        this.SendEvent<OnSimPathOrCameraPathEditorEvent>(new OnSimPathOrCameraPathEditorEvent() { IsOn = false });
        chosePalletTypeView.SetIntractable(false);
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
