/*
 * Runs a bar of toolbar toggles whose clicks enter and leave editor states and run registered
 * actions. OnInit must run first: ToggleGroup registers every child ToggleData by GameObject name,
 * forwards each Toggle's value change to OnClick and numbers the configured groups, then event
 * handlers are registered and the initial enabled state is applied. OnClick turns off the other
 * toggles of the clicked one's group, enters its state and runs its action, while selection-count
 * events go through ChangeToogleEnabled, which enables each toggle by its min, max and
 * onlyAllowToOpen rules and may switch the default toggle on. Because setting Toggle.isOn raises
 * onValueChanged, many assignments here re-enter OnClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.UIEvents;
using UnityEngine;
using UnityEngine.UI;
using SyvoZo;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

/// <summary>
/// Serialized setup for one group of toggles.
/// </summary>
[Serializable]
public class GroubToggleSave
{
    public string groupName;
    public bool allClose;
    public List<ToggleData> toggles;
}

public class ToggleGroupControl : MonoBehaviour,IController
{
    /// <summary>
    /// A group's position in this list becomes its members' groupIndex, which OnClick uses to find
    /// the toggles to turn off.
    /// </summary>
    public List<GroubToggleSave> toggles;
    /// <summary>
    /// Keyed by GameObject name; when children share a name only the first found is kept, though
    /// each still gets a listener.
    /// </summary>
    public Dictionary<string, ToggleData> toggleActions = new Dictionary<string,ToggleData>();
    /// <summary>
    /// Switched on at startup and whenever the bar is re-enabled; CloseOpenTog leaves it on.
    /// </summary>
    public Toggle startOnToggle;
    [SerializeField] 
    [Header("所有操作按钮")] 
    List<GameObject> mAllBtnArr = new List<GameObject>();
    
    [SerializeField,Header("上一步按钮")] 
    ToggleData mShangYiBuBtn;
    [SerializeField,Header("下一步按钮")] 
    ToggleData mXiaYiBuBtn;
    [SerializeField, Header("缩放按钮")] 
    ToggleData mSuoFangBtn;
    
    
    
    /// <summary>
    /// Set at the end of OnInit; SetBtnEnable does nothing until then.
    /// </summary>
    private bool mIsInit;
    private const string DefaultSelectedToggleName = "PingYi";
    private const string RotateToggleName = "XuanZhuan";
    //是否有某个按钮
    public ToggleData isHaveToggle(string key)
    {
        // Returns null for unknown names instead of throwing.
        if(toggleActions.ContainsKey(key))
            return toggleActions[key];

        return null;
    }

    public void OnInit()
    {
        //补充按钮 
        ToggleGroup();
        
        
        // Runs after ToggleGroup so toggleActions is filled before any handler or the initial
        // ChangeToogleEnabled(0) reads it.
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.TheSelectedEntityNumIsChanged,ChangeToogleEnabled);
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.UndoAction, (callback)=>
        {
            // A payload of 1 replays a redo through the XiaYiBu action, anything else an undo;
            // OnClick is called directly, without changing the Toggle's isOn.
            if ((int)callback==1)
            {
                OnClick(mXiaYiBuBtn,true);
            }
            else
            {
                OnClick(mShangYiBuBtn,true);
            }
        });
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.PlayerIsOperation, (_) =>
        {
            // Any new user operation makes undo available again.
            SetInteractable(mShangYiBuBtn, true);
        });
        //初始化影响按钮状态 
        ChangeToogleEnabled(0);
        // Both history buttons start disabled; undo is enabled by the next PlayerIsOperation
        // event.
        SetInteractable(mShangYiBuBtn,false);
        SetInteractable(mXiaYiBuBtn, false);        
        // Turning the start toggle on raises onValueChanged, so its OnClick runs here.
        if (startOnToggle!=null)
            startOnToggle.isOn = true;
        else
        {
            Debug.LogError("无起始按钮"); 
        }
        
        mIsInit = true;

        this.RegisterEvent<EnableTitleBtnBarEvent>((callback =>
        {
            // Only active buttons carrying a ToggleData are changed; inactive ones keep their
            // state.
            mAllBtnArr.Where((obj) => obj.activeSelf).ToList().ForEach((obj) =>
            {
                obj.TryGetComponent<ToggleData>(out var toggleData);
                if(toggleData)
                {
                    this.SetInteractable(toggleData, callback.IsOn);
                }
            });

            // On re-enabling, the start toggle is switched back on, since disabling turned it off
            // through SetInteractable.
            if (callback.IsOn && startOnToggle)
            {
                startOnToggle.isOn = true;
            }
        }));

    }


    public  void CloseOpenTog()
    {
        // Each toggle switched off here raises its own OnClick with false, which may exit its
        // state.
        foreach (var toggle in toggleActions.Values.Where(toggle => toggle.thisToggleToggle.isOn && toggle.thisToggleToggle != startOnToggle))
        {
            toggle.thisToggleToggle.isOn = false;
        }
    }
    
    public void SetBtnEnable(bool enable)
    {
        
        if (!mIsInit)
        {
            return;
        }

        // Stays -1 until FuZhi is reached, so buttons between index 2 and FuZhi are never changed.
        // Example: order A, B, C, FuZhi, D shows or hides A, B, FuZhi and D but not C.
        int index = -1;
        
        // Resets the toggles as if nothing were selected before changing visibility.
        ChangeToogleEnabled(0);
        
        if (startOnToggle)
        {
            startOnToggle.isOn = true;
        }

        for (var i = 0; i < mAllBtnArr.Count; i++)
        {
            GameObject btn = mAllBtnArr[i];
            if (i <= 1)
            {
                btn.SetActive(enable);
            }

            if (btn.name.Equals("FuZhi"))
            {
                index = i;
            }

            if (i >= index && index != -1)
            {
                btn.SetActive(enable);   
            }
        }
    }
    /// <summary>
    /// 实体选择数量改变
    /// </summary>
    /// <param name="selectNumber">选择数量</param>
    private void ChangeToogleEnabled(object selectNumber)
    {
        // The payload must be a boxed int; -1 also closes every open toggle other than the start
        // toggle.
        var number = (int)selectNumber;
        if (number == -1)
        {
            //取消选择时重置默认选中状态
            ResetDefaultSelectedToggleState();
            //其他按钮全部遗弃
            CloseOpenTog();
        }
        else
        {
            //打开其他按钮
            if (number==0)
            {
                //取消选择时重置默认选中状态
                ResetDefaultSelectedToggleState();
            }
            if (number == 1)
            {
                // Only a single selection can enable scaling, and only when the first selected
                // entity's model table id resolves through FBXModelSystem; a non-numeric id parses
                // to 0.
                int.TryParse(Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.InteractionsSystem>().selectedEntities.Values.First().Owner.ModelTableID, out var id);   
                if (FBXModelSystem.GetData(id) != null)
                {
                    SetInteractable(mSuoFangBtn, true);
                    mSuoFangBtn.Show();
                }
                else
                {
                    // Switching the toggle off before disabling it makes its OnClick run with
                    // false, so any state it opened is left.
                    mSuoFangBtn.thisToggleToggle.isOn = false;
                    SetInteractable(mSuoFangBtn, false);
                    mSuoFangBtn.Hide();
                }
            }
            else
            {
                mSuoFangBtn.thisToggleToggle.isOn = false;
                SetInteractable(mSuoFangBtn, false);
                mSuoFangBtn.Hide();
            }
            
            // The history buttons are skipped so their enabled state is driven only by undo and
            // redo results.
            for (int i = 0; i < toggleActions.Count; i++)
            {
                if (toggleActions.ElementAt(i).Value.thisToggleToggle != null)
                {
                    var name = toggleActions.ElementAt(i).Value.name;
                    //上下步骤不加入开关按钮池
                    if (name is not ("ShangYiBu" or "XiaYiBu"))
                    {
                        if (ToggleIsEnabled(toggleActions.ElementAt(i).Value, number))
                        {
                            SetInteractable(toggleActions.ElementAt(i).Value, true);
                            // A toggle that cannot be clicked closed stays non-interactable while
                            // on, matching what OnClick sets.
                            if (!toggleActions.ElementAt(i).Value.isCanClickClose)
                            {
                                if (toggleActions.ElementAt(i).Value.thisToggleToggle.isOn)
                                {
                                    toggleActions.ElementAt(i).Value.thisToggleToggle.interactable = false;
                                }
                            }
                        }
                        else
                        {
                            SetInteractable(toggleActions.ElementAt(i).Value, false);
                        }
                    }
                }
            }

            // Runs after the enable pass so its checks see the updated rules.
            TryOpenDefaultSelectedToggle(number);
        }
    }

    private void TryOpenDefaultSelectedToggle(int selectedCount)
    {
        // No selection, or a cleared one, never opens the default toggle.
        if (selectedCount <= 0)
        {
            return;
        }

        // An active rotate toggle is left on instead of being replaced by the default one.
        if (IsToggleOn(RotateToggleName))
        {
            return;
        }

        if (!toggleActions.TryGetValue(DefaultSelectedToggleName, out var defaultToggleData) || defaultToggleData.thisToggleToggle == null)
        {
            return;
        }

        if (!ToggleIsEnabled(defaultToggleData, selectedCount))
        {
            return;
        }

        if (!defaultToggleData.thisToggleToggle.interactable)
        {
            SetInteractable(defaultToggleData, true);
        }

        // Turning it on reaches OnClick through onValueChanged; when it is already on but its
        // state is no longer running, OnClick is called directly to enter the state again.
        if (!defaultToggleData.thisToggleToggle.isOn)
        {
            defaultToggleData.thisToggleToggle.isOn = true;
        }
        else
        {
            if (!Singleton<StatesManager>.Instance.Call_TheStateIsRunning(defaultToggleData.inState))
            {
                OnClick(defaultToggleData, true);
            }
        }

       
    }

    private bool IsToggleOn(string toggleName)
    {
        return toggleActions.TryGetValue(toggleName, out var toggleData)
               && toggleData.thisToggleToggle != null
               && toggleData.thisToggleToggle.isOn;
    }

    private void ResetDefaultSelectedToggleState()
    {
        if (!toggleActions.TryGetValue(DefaultSelectedToggleName, out var defaultToggleData) || defaultToggleData.thisToggleToggle == null)
        {
            return;
        }

        // Raises OnClick with false through the listener.
        defaultToggleData.thisToggleToggle.isOn = false;
    }
    /// 设置按钮是否交互
    public void SetInteractable(ToggleData t,bool isOn)
    {
        // Disabling also switches the toggle off, which runs its OnClick with false.
        if (!isOn)
        {
            t.thisToggleToggle.isOn = false;
        }

        t.thisToggleToggle.interactable = isOn;
        if (t.clickImage != null && t.clickImage.Count > 0)
        {
            for (int i = 0; i < t.clickImage.Count; i++)
            {
                if (t.clickImage[i]!=null)
                {
                    // Enabled items are drawn fully opaque and disabled ones at 0.4 alpha; the
                    // label gets the same alpha below, so text must already be set, which
                    // ToggleGroup does.
                    t.clickImage[i].color = isOn ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0.4f);
                }
            }
        }

        var textTempColor = t.text.color;
        textTempColor.a = isOn ? 1 : 0.4f;
        t.text.color = textTempColor;
    }
    //当前选择的按钮对应的功能是否可用 
    public bool ToggleIsEnabled(ToggleData toggleData,int index)
    {

        // The int parameter is the selection count. A min or max of -1 means no bound, and a count
        // listed in onlyAllowToOpen is allowed even outside the bounds. Example: min 1 and max 1
        // reject a count of 2 unless onlyAllowToOpen contains 2.
        bool isCanUse = true;
        if (index > toggleData.max)
        {
            if (-1 != toggleData.max)
            {
                isCanUse = false;
            }
        }

        if (index < toggleData.min)
        {
            if (-1 != toggleData.min)
            {
                isCanUse = false;
            }
        }
        if (toggleData.onlyAllowToOpen is {Count:>0} && toggleData.onlyAllowToOpen.IndexOf(index) >-1)
        {
            isCanUse = true;
        }

        return isCanUse; 

    }
    //添加功能 
    public void AddAction(string actionName,Action action)
    {
        // Only toggles already registered by ToggleGroup can receive an action; other names are
        // logged and dropped.
        if (toggleActions.ContainsKey(actionName))
        {
            toggleActions[actionName].action = action;
        }
        else
        {
            Debug.Log("按钮错误："+actionName);
        }
    }
    
    //记录所有的Toggle按钮功能 
    public void ToggleGroup()
    {
        // Called without arguments, GetComponentsInChildren skips inactive children, so inactive
        // toggles are never registered.
        ToggleData[] arr = gameObject.transform.GetComponentsInChildren<ToggleData>();

        for (int i=0;i<arr.Length;i++)
        {
            if (!toggleActions.ContainsKey(arr[i].name))
            {
                toggleActions.Add(arr[i].name, arr[i]);
            }
            ToggleData tg = arr[i];
            var t = tg.GetComponent<Toggle>();
            tg.thisToggleToggle = t;
            // Cleared before the listener is added, so no OnClick fires during setup.
            t.isOn = false;
            tg.text = tg.thisToggleToggle.GetComponentInChildren<TMPro.TMP_Text>();
            if (t!=null)
            {
                t.onValueChanged.AddListener((a)=> {
                    // Forwards the toggle's current value, which equals the new value the event
                    // passes in.
                    OnClick(tg,t.isOn);
                });

            }
        }
        
        //添加回退
        AddAction("ShangYiBu", () =>
        {
            // A false result disables undo.
            if (!Singleton<OperationHistoryMgr>.Instance.DoLastStepOperation())
            {
                SetInteractable(mShangYiBuBtn, false);
            }
            // the step undone, even the first, can be redone
            SetInteractable(mXiaYiBuBtn, true);
        });
        AddAction("XiaYiBu", () =>
        {
            // A false result disables redo, the mirror of the undo action above.
            if (!Singleton<OperationHistoryMgr>.Instance.DoNextStepOperation())
            {
                SetInteractable(mXiaYiBuBtn, false);
            }
            // the step redone, even the last, can be undone
            SetInteractable(mShangYiBuBtn, true);
        });
        for (int i=0;i<toggles.Count;i++)
        {
            for (int j = 0; j < toggles[i].toggles.Count; j++)
            {
                if (toggles[i].toggles[j].GetComponent<ToggleData>() == null)
                {
                    Unity.VisualScripting.ComponentHolderProtocol.AddComponent<ToggleData>(toggles[i].toggles[j]);
                }
                ToggleData tg = toggles[i].toggles[j].GetComponent<ToggleData>();
                tg.groupKey = toggles[i].groupName;
                tg.groupIndex = i;
                // Unique across groups, for example "1_2" for the third toggle of the second
                // group; OnClick compares it to skip the clicked toggle.
                tg.thisToggle = i+"_"+j;
            }
        }
    }
    
    public void InStates(StatesManager.E_StateType state)
    {
        switch (state)
        {
            case StatesManager.E_StateType.State_Delete:
                case StatesManager.E_StateType.Entity_Replication:
                case StatesManager.E_StateType.Entity_Layer_Copy:
                case StatesManager.E_StateType.Light_Copy:
                    var motionSim = Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.MotionSimulationSystem>();
                    var inter = Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.InteractionsSystem>();
                // Counts the selected entities that lie in a motion path.
                var count = inter.selectedEntities.Count(entity =>
                    {
                        return motionSim.Call_WhetherTheEntityIsInTheMotionPath(entity.Key);
                    });
                    // When any do, the work is handed to SendMsgTipCom as a callback instead of
                    // running now: each selected entity is reported to the motion system, then the
                    // state is entered and exited at once. Otherwise the state is entered directly
                    // and left open.
                    if (count > 0)
                    {
                        this.SendMsgTipCom(() =>
                        {
                            foreach (var updatedEntity in inter.selectedEntities.Keys)
                            {
                                motionSim.Call_TheEntityIsChange(updatedEntity);
                            }
                            var entered = Singleton<StatesManager>.Instance.Call_EnterTheTargetState(state);
                            SepLog.Log(LogCategory.Normal,$"进入{state}状态:{entered}");
                            var exited = Singleton<StatesManager>.Instance.Call_ExitTheTargetState(state);
                            SepLog.Log(LogCategory.Normal,$"退出{state}状态:{exited}");
                        },20075);
                    }
                    else
                    {
                        Singleton<StatesManager>.Instance.Call_EnterTheTargetState(state);
                    }

                    break;
                
                default:
                    // Every other state is simply entered, with the result logged.
                    var isSuc =  Singleton<StatesManager>.Instance.Call_EnterTheTargetState(state);
                    SepLog.Log(LogCategory.Normal,"进入 " + state+ (isSuc?" 成功":" 失败"));
                    break;
        }

    }

    public void OutStates(StatesManager.E_StateType state)
    {
        var isSuc = Singleton<StatesManager>.Instance.Call_ExitTheTargetState(state);
        SepLog.Log(LogCategory.Normal,"退出 " + state+ (isSuc?" 成功":" 失败"));
    }
    
    //当按钮被点击时 
    public void OnClick(ToggleData tg,bool isOn)
    {
        Debug.Log("点击：" + tg.gameObject.name+"/"+isOn);
        //当开启状态时
        if (isOn)
        {
            //先关闭同组的所有开关
            List<ToggleData> arr =  toggles[tg.groupIndex].toggles;
            // Each other toggle switched off here raises its own OnClick with false, which may
            // exit its state.
            for (int i =0;i<arr.Count;i++)
            {
                if (arr[i].thisToggle != tg.thisToggle)
                {
                    Debug.Log("关闭：" + arr[i].name);
                    arr[i].GetComponent<Toggle>().isOn = false;
                }
            }

            //开启当前功能
            if (toggleActions.ContainsKey(tg.gameObject.name))
            {
                // The state is entered only when isInState is set, and before the action runs.
                if (tg.isInState)
                {
                    InStates(toggleActions[tg.gameObject.name].inState);  
                }
                toggleActions[tg.gameObject.name].action?.Invoke();

                // Button-style toggles act once: right after the action they switch themselves off
                // and leave their state.
                if (toggleActions[tg.gameObject.name].isButton)
                {
                    tg.thisToggleToggle.isOn = false;
                    OutStates(toggleActions[tg.gameObject.name].inState);   
                }
            }
        }
        else
        {
            // Turning off exits the state only when isReturnState is set and the toggle is not
            // button-style; without isReturnState only the isInState flag is cleared.
            if (tg.isReturnState && !tg.isButton)
            {
                OutStates(toggleActions[tg.gameObject.name].inState);   
            }else if (!tg.isReturnState)
            {
                tg.isInState = false;
            }
        }

        // Toggles that cannot be clicked closed lock while on and unlock when turned off from
        // elsewhere.
        if (!tg.isCanClickClose)
        {
            tg.thisToggleToggle.interactable = !isOn;
            
        }

    }

    public IArchitecture GetArchitecture()
    {
        // Returns the shared UI architecture instance required by IController.
        return UIArch.Interface;
    }
}
