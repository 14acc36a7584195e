/*
 * Builds a category tree of model buttons from AnalysisModeEX.modelButtonData. Each category gets
 * a title prefab whose toggle shows or hides a body container, and each entry becomes a toggle
 * button inside that body, with an icon taken from sprites under imagePath. Turning a button's
 * toggle on enters a StatesManager state for that model, and turning it off exits the state. A
 * pointer press forces the toggle on and records its name in clickButton. On the next left-button
 * release, Update turns that toggle off again, so a state lasts only while the button is held.
 * Data, sprites and buttons are built once, guarded by IsLoadData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace MainInterfaceUI
{     
    public class UI_ModelSelection : UI_ModeEditorLeftWindow
    {
        #region var
        /// <summary>
        /// Static handle to the most recently awakened instance, set in Awake.
        /// </summary>
        public static UI_ModelSelection ins;
        [Tooltip("生成位置")]  
        public GameObject group;
        [Tooltip("按钮的所在分类的界面，被typePF控制")]  
        public GameObject buttonGroupPF;
        [Tooltip("最终的按钮")]  
        public GameObject buttonPF;
        /// <summary>
        /// Name (model ID string) of the button pressed last; Update clears it on left-button
        /// release.
        /// </summary>
        public string clickButton;

        /// <summary>
        /// Category name to body container; InitButton parents each button under the body matching
        /// its FirstClass.
        /// </summary>
        private Dictionary<string,GameObject> planSave = new Dictionary<string,GameObject>();
        string imagePath =Application.streamingAssetsPath +  "/Configs/ImageSave/ModelInterfaces/";
        /// <summary>
        /// Sprites by name; LoadspImage uses the first sprite of each list.
        /// </summary>
        Dictionary<string, List<Sprite>> spSave = new Dictionary<string, List<Sprite>>();
        /// <summary>
        /// Button name (model ID) to its Toggle, used by CloseToggle and Update to switch buttons
        /// off.
        /// </summary>
        Dictionary<string, Toggle> toggleSave =new Dictionary<string,Toggle>();
        /// <summary>
        /// Button name (model ID) to its data, read by OnButtonClick and OnButtonClose.
        /// </summary>
        Dictionary<string, ModelButtonData> dataSave =new Dictionary<string, ModelButtonData>();
        bool IsLoadData;
        /// <summary>
        /// Per-button extra listeners; AddOnClickListener only appends to keys already present.
        /// </summary>
        Dictionary<string,List<UnityAction>> clickAction =new Dictionary<string, List<UnityAction>>();
        [Tooltip("分类标题，控制分类界面显示影藏")]  
        public GameObject typePF;
        #endregion

        #region UnityTool

        private void Awake()
        {
            ins = this;
        }

        #endregion
        #region control
        protected override void CloseThisWindow()
        {
            
        }
        protected override void InitThisWindow()
        {
            // Guards the one-time build; later opens reuse the existing buttons.
            if (!IsLoadData)
            {
                // Order matters: data must be refreshed before buttons are built, and InitSp must
                // fill spSave before InitButton calls LoadspImage.
                AnalysisModeEX.UpdateModeButtonData();
                InitSp();
                InitButtonGroup();
                IsLoadData = true;
            }
        }
        protected override void OpenThisWindow()
        {
            InitThisWindow();
        }
        #endregion
        #region init
        /// <summary>
        /// 根据获得的数据每个分类创建树分类界面，并创建每个分类下的按钮
        /// </summary>
        public void InitButtonGroup()
        {
            // ClearGroup is run on group first; planSave is then reset so InitPlan creates new
            // bodies instead of skipping categories it had seen before.
            ClearGroup(group.transform);
            
            planSave.Clear();
            // ElementAt walks the dictionary on every call, so categories appear in the
            // dictionary's enumeration order.
            for (int i = 0; i < AnalysisModeEX.modelButtonData.Count; i++)
            {
                // The category body must exist before its buttons, because InitButton looks the
                // parent up in planSave.
                InitPlan(AnalysisModeEX.modelButtonData.ElementAt(i).Key);
                InitButton(AnalysisModeEX.modelButtonData.ElementAt(i).Value);
            }
            
            // Turns the layout group on after 100 ms. AddTo(this) disposes the timer if this
            // object is destroyed first. GetComponentInChildren finds only the first active
            // VerticalLayoutGroup.
            Observable
                .Timer(TimeSpan.FromMilliseconds(100))
                .Subscribe(_ =>
                {
                    GetComponentInChildren<VerticalLayoutGroup>().enabled =true;
                })
                .AddTo(this);
        }       
        /// <summary>
        /// 初始化分类界面和分类标题
        /// </summary>
        private void InitPlan(string type)
        {
            // A category that is already in planSave is skipped, so a repeated key creates no
            // second title or body.
            if (AnalysisModeEX.modelButtonData.ContainsKey(type)&&!planSave.ContainsKey(type))
            {
                GameObject planTitle ;
                GameObject planFather;
            
                planTitle = GameObject.Instantiate(typePF);
                planFather = GameObject.Instantiate(buttonGroupPF);
                #region groupTitle
                
                planTitle.name = type+"_T";
                planTitle.GetComponentInChildren<TMP_Text>().text =type;

                // SetParent keeps world position by default, so local position and scale are reset
                // afterwards.
                planTitle.transform.SetParent(group.transform);
                planTitle.transform.localPosition = Vector3.zero;
                planTitle.transform.localScale = Vector3.one;
                #endregion
                #region groupBody
                
                planFather.name = type+"_P";
                planFather.transform.SetParent(group.transform);
                planFather.transform.localPosition = Vector3.zero;
                planFather.transform.localScale = Vector3.one;
                
                // Registered before the toggle listener fires, so the body is known to InitButton.
                planSave.Add(type,planFather);

                #endregion
                Toggle tg=planTitle.GetComponentInChildren<Toggle>();
                tg.onValueChanged.AddListener((a) =>
                {
                    // The title toggle shows or hides the body that this closure captured.
                    planFather.SetActive(tg.isOn);
                });
                // Toggle fires onValueChanged only when the value changes. Setting false and then
                // true makes the listener run even if the prefab was already on, so every body
                // starts shown.
                tg.isOn = false ;
                tg.isOn = true;
                //初始为打开
                
            
            }
        }
         /// <summary>
        /// 初始化按钮
        /// </summary>
        private void InitButton(List<ModelButtonData> modelButtonData)
        {
            for (int j = 0; j < modelButtonData.Count; j++)
            {
                GameObject button ;
                button = GameObject.Instantiate(buttonPF);
                // The button name is the model ID, and it is the key for dataSave and toggleSave.
                // Two entries with the same ID share one key, and the later entry wins.
                button.name = modelButtonData[j].ID.ToString();
                button.GetComponentInChildren<TMP_Text>().text = modelButtonData[j].modelName;
                // If FirstClass has no category body, the button is not reparented and stays where
                // Instantiate put it.
                if(planSave.ContainsKey(modelButtonData[j].FirstClass))
                {
                    button.transform.SetParent(planSave[modelButtonData[j].FirstClass].transform);
                }
                // Needs a child named "Icon" with an Image; missing names fall back inside
                // LoadspImage.
                LoadspImage(button.transform.Find("Icon").GetComponent<Image>(), modelButtonData[j].modelName);
                button.transform.localPosition = Vector3.zero;
                button.transform.localScale = Vector3.one;
                // Duplicate IDs overwrite the stored data instead of throwing.
                if (dataSave.ContainsKey(button.name))
                {
                    dataSave[button.name] = modelButtonData[j];
                }
                else
                {
                    dataSave.Add(button.name,modelButtonData[j]);
                }
                Toggle toggle = button.GetComponent<Toggle>();
                
                // Buttons without a Toggle get no events and are not added to toggleSave.
                if (toggle != null)
                {
                    EventTrigger.Entry callback = new EventTrigger.Entry();
                    callback.eventID= EventTriggerType.PointerDown;
                    // On press, forces the toggle on (which enters the state through
                    // onValueChanged) and records the name that Update will switch off on release.
                    callback.callback.AddListener((a) =>
                    {
                 
                        //防止有其他事件触发toggle的close
                        toggle.isOn = true;
                        clickButton = button.name;
                    });
                    EventTrigger et = button.GetComponent<EventTrigger>();
                    // Reuses an existing EventTrigger so that any triggers already on the prefab
                    // are kept.
                    if (et == null)
                    {
                        button.AddComponent<EventTrigger>();
                        et = button.GetComponent<EventTrigger>();
                        
                    }
                    et.triggers.Add(callback);
                    // A duplicate ID logs an error and replaces the stored toggle; the earlier
                    // button is no longer reachable through toggleSave.
                    if (toggleSave.ContainsKey(button.name))
                    {
                        Debug.LogError("按钮重复");
                        toggleSave[button.name] = button.GetComponent<Toggle>();
                    }
                    else
                    {
                        toggleSave.Add(button.name,button.GetComponent<Toggle>());
                    }
                    button.GetComponent<Toggle>().onValueChanged.AddListener((a) =>
                    {
                        
                        // Reads the current isOn instead of the argument. On maps to entering a
                        // state and off to exiting it.
                        if (button.GetComponent<Toggle>().isOn)
                        {
                            OnButtonClick(button.name);
                            Debug.Log(button.name);
                        }
                        else
                        {
                            OnButtonClose(button.name);
                        }
                    });    
                }
                
            }
        }
        #endregion
        /// <summary>
        /// 取消所有已选择按钮的选择状态，传入参数则剔除此按钮
        /// </summary>
        /// <param name="t"></param>
        public void CloseToggle(string t =null)
        {
            // Setting isOn false fires OnButtonClose only for toggles that were on, so this exits
            // every active model state except the one named t.
            if (toggleSave != null&&toggleSave.Count>0)
            {
                for (int i = 0; i < toggleSave.Count; i++)
                {
                    
                    if (t != null&&toggleSave.ElementAt(i).Key==t)
                    {
                        continue;
                    }
                    toggleSave.ElementAt(i).Value.isOn = false;
                }
            }
        }
        /// <summary>
        /// 按下toggle 进入 state
        /// </summary>
        /// <param name="info"></param>
        private void OnButtonClick(string info)
        {
            // Unknown names are ignored, so toggles without stored data do nothing.
            if (dataSave == null || !dataSave.ContainsKey(info))
            {
                return;
            }
            // Passes the state chosen from the ID sign, together with the ID string and the model
            // name.
            Singleton<StatesManager>.Instance.Call_EnterTheTargetState(GetStateType(this.dataSave[info].ID),dataSave[info].ID.ToString(),this.dataSave[info].modelName);
        
        }
        /// <summary>
        /// 取消toggle退出state
        /// </summary>
        /// <param name="info"></param>
        private void OnButtonClose(string info)
        {
            if (dataSave == null || !dataSave.ContainsKey(info))
            {
                return;
            }
            // Exits only by state type, so a positive ID and a negative ID exit different states.
            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(GetStateType(this.dataSave[info].ID));
        }
        /// <summary>
        /// 取模型ID的状态，用于判断进入建模还是绘制草模
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private StatesManager.E_StateType GetStateType(int id)
        {
            // Negative IDs select drawing, others modelling: for example, ID -3 gives
            // State_DrawConstruct, while 0 or 12 gives State_CreateModel.
            if (id < 0)
            {
                return StatesManager.E_StateType.State_DrawConstruct;
            }
            else
            {
                return StatesManager.E_StateType.State_CreateModel;
            }
        }
   
        /// <summary>
        /// Hiding the panel switches every toggle off, which exits any state a held button had
        /// entered.
        /// </summary>
        private void OnDisable()
        {
            CloseToggle();
        }

        private void InitSp()
        {
            // Loads only when the dictionary is empty; a second call logs the current count
            // instead of reloading.
            if (spSave == null||spSave.Count<1)
            {
                spSave = LoadImage.GetFileAllPictionaryDIC(imagePath);
            }
            else
            {
                Debug.LogError("spSave有被加载"+spSave.Count);
            }
        }
        private void LoadspImage(Image im , string imName)
        {
            if (spSave != null && spSave.Count > 0)
            {
                // A name without sprites falls back once to the "默认" key. The recursive call
                // carries that key, so it cannot recurse again.
                if (spSave.ContainsKey(imName))
                {
                    if (spSave[imName] != null && spSave[imName].Count > 0)
                    {
                        im.sprite = spSave[imName][0];
                    }
                    else
                    {
                        Debug.Log("名称无图:"+imName);
                    }
                }
                else
                {
                    if (imName != "默认")
                    {
                        LoadspImage(im, "默认");
                    }
                    else
                    {
                        Debug.LogError("无 默认图");
                    }
                }
            }
            else
            {
                Debug.Log("存储空间无图");
            }
        }
        /// <summary>
        /// 添加监听 
        /// </summary>
        /// <param name="buttonName"></param>
        /// <param name="action"></param>
        public void AddOnClickListener(string buttonName , UnityAction action)
        {
            // Names not already in clickAction only log an error; the action is dropped.
            if (clickAction.ContainsKey(buttonName))
            {
                clickAction[buttonName].Add(action);
            }
            else
            {
                Debug.LogError("未发现按钮名称："+buttonName);
            }
        }
        void Update()
        {
            // Release of the left button anywhere ends the momentary selection started on
            // PointerDown.
            if (Input.GetMouseButtonUp(0))
            {
                if (clickButton != null&&clickButton.Trim()!="")
                {
                    if (toggleSave.ContainsKey(clickButton))
                    {
                        // Setting isOn false triggers OnButtonClose, which exits the state the
                        // press entered.
                        toggleSave[clickButton].isOn = false;
                    }
                    clickButton = null;
                }
            }
        }
    }
}
