/*
 * Builds a two-level menu of toggles from the InterfaceInformation components under this child
 * window, and shows the matching interface when a toggle is switched on. On each opening, Init
 * activates the objects under the title control, then LoadData indexes the components by
 * interfaceName and links each one to its parent's child list. ShowButtonUI then clears the group
 * object and rebuilds it: a parentless entry gets a top-level toggle plus a panel stored in
 * interfaceOBJ, and any other entry gets a second-level toggle inside its parent's panel.
 * Switching a toggle shows or hides its panel. When switched on, it also hides every interface,
 * activates the chosen one and its parent, shakes its windows with DOTween and tells the title
 * control whether to show a title. After a rebuild, coroutines wait and then set the toggles to a
 * starting state with the first top-level toggle on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using MainInterfaceUI;
using DG.Tweening;
using UniRx;

namespace MainInterfaceUI
{
    public class UI_InterfaceDisplayControl : UI_ChildWindow
    {
        /// <summary>
        /// Prefab for top-level entries; it needs a Toggle and a TMP_Text in its children.
        /// </summary>
        public GameObject insButtonLV1;
        /// <summary>
        /// Prefab for the panel that holds a top-level entry's second-level toggles; one is created
        /// beside each top-level toggle under group.
        /// </summary>
        public GameObject insplan;
        public GameObject insButtonLV2;
        public GameObject group;

        /// <summary>
        /// Maps a top-level interface name to its panel; second-level names never get an entry, so
        /// OnButtonClick finds no panel for them.
        /// </summary>
        public Dictionary<string, GameObject> interfaceOBJ;
        /// <summary>
        /// Rebuilt by every LoadData; when two components share a name, the later one replaces the
        /// earlier.
        /// </summary>
        public Dictionary<string, InterfaceInformation> interfaceInformation;
        private TitleInformationControl tic;

        ///用子窗格做管理，因为用的统一界面，如果要做不同的界面，要区分不同的界面进行显示
        protected override void WhenClosedWindow()
        {

        }

        protected override void WhenOpenedWindow()
        {
            Init();
           
        }

        //打开所有子对象
        private void OpenAllChild()
        {
            if (tic!=null)
                OpenChild(tic.transform);
        }

        /// <summary>
        /// Recursive, so every descendant is activated whatever its depth.
        /// </summary>
        private void OpenChild(Transform t)
        {
            if (t != null)
            {
                t.gameObject.SetActive(true);
                for (int i = 0; i < t.childCount; i++)
                {
                    OpenChild(t.GetChild(i));
                }
            }
        }
        private void Init()
        {
            tic = GetComponentInChildren<TitleInformationControl>();
            //先激活子对象
            OpenAllChild();
            // Activation has to come first because GetComponentsInChildren called without
            // arguments skips inactive objects, so hidden interfaces would be left out of the
            // index.
            LoadData();
            if (tic != null)
                tic.ChangeProjectName();
            ShowButtonUI();
        }

        /// <summary>
        /// 加载界面数据
        /// </summary>
        void LoadData()
        {
            InterfaceInformation[] inf = GetComponentsInChildren<InterfaceInformation>();
            interfaceInformation = new Dictionary<string, InterfaceInformation>();
            interfaceOBJ = new Dictionary<string, GameObject>();

            if (inf!=null)
            {
                for (int i = 0; i < inf.Length; i++)
                {
                    InterfaceInformation information = inf[i];
                    if (information!=null)
                    {
                        if(interfaceInformation.ContainsKey(information.interfaceName))
                        {
                            interfaceInformation[information.interfaceName] = information;
                            Debug.LogError("重复界面："+ information.interfaceName);
                        }    
                        else
                            interfaceInformation.Add(information.interfaceName, information);

                         // The parent is looked up by its GameObject name, not its interfaceName,
                         // and only among entries added earlier in the loop, so a child found
                         // before its parent is not put in the parent's child list.
                         if(information.fatherName!=null&&interfaceInformation.ContainsKey(information.fatherName.name))
                        {
                            if(interfaceInformation[information.fatherName.name].child==null)
                                interfaceInformation[information.fatherName.name].child= new List<InterfaceInformation>();
                            interfaceInformation[information.fatherName.name].child.Add(information);
                        }
                    }
                }
            }
            // The second count is always 0 here, because the panels are only created later by
            // ShowButtonUI.
            Debug.Log(interfaceInformation.Count + "/" + interfaceOBJ.Count);
        }

        /// <summary>
        /// 根据界面数据生成按钮
        /// </summary>
        void ShowButtonUI()
        {
            // Destroy is deferred to the end of the frame, so the old children still sit under
            // group while the new ones are added; the wait below lets them go before CloseToggleIn
            // walks the children.
            DeleteChild();
            // BuildTwo indexes interfaceOBJ by the parent's name, so each parent must have been
            // built by BuildOne earlier in this loop, or the lookup throws KeyNotFoundException.
            for (int i = 0; i < interfaceInformation.Count; i++)
            {
                BuildList(interfaceInformation.ElementAt(i).Value);
            } 
            StartCoroutine(Wait());
        }

        public IEnumerator Wait()
        {
            yield return new WaitForFixedUpdate();
            CloseToggleIn();
        }

        /// <summary>
        /// After another fixed step and 0.1 s, switches on every top-level toggle again in child
        /// order and then t, so t is the last one switched on.
        /// </summary>
        public IEnumerator Wait(Toggle t,Toggle tl)
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForSeconds(0.1f);
            for (int i = 0; i < group.transform.childCount; i++)
            {
                Toggle tog = group.transform.GetChild(i).GetComponent<Toggle>();
                if (tog != null)
                {
                    tog.isOn = true;
                }
            }
            if(t!=null)
            {
                t.isOn = true;
                Debug.Log(t.gameObject.name);

            }
        }


        /// <summary>
        /// 首次的时候隐藏Toggle组内对象
        /// </summary>
        public void CloseToggleIn(bool isuse=false)
        {
            // Direct children of group that carry a Toggle are top-level entries, and the rest are
            // panels holding second-level toggles.
            Toggle firstToggle=null;
            Toggle lasttogg = null;
            for (int i = 0; i < group.transform.childCount; i++)
            {
                Toggle tog = group.transform.GetChild(i).GetComponent<Toggle>();
                if ( tog != null)//是父级
                { 
                    if (firstToggle == null)
                    {
                        firstToggle = tog;
                        Debug.Log("添加:" + firstToggle.gameObject.name);
                    }
                    lasttogg = tog;

                    // Setting isOn raises OnButtonClick for that name, so this pass shows and
                    // hides panels and interfaces as it goes; only the last assignments decide
                    // what stays visible.
                    tog.isOn = true;
                    //遍历当前子父级的子级
                    for (int j = 0; j < tog.transform.childCount; j++)
                    {
                        Toggle togg = tog.transform.GetChild(j).GetComponent<Toggle>();
                        if (togg != null)
                        {
                            togg.isOn = true;
                            // With the default isuse false, toggles nested one level below an
                            // entry are left on but cannot be clicked.
                            togg.interactable = isuse;
                        }
                    }
                }
                else//子级
                {
                    Transform child = group.transform.GetChild(i);
                    for (int j = 0; j < child.childCount; j++)
                    {
                        Toggle s = child.GetChild(j).GetComponent<Toggle>();
                        if (s != null)
                        {
                            s.isOn = true;
                            for (int k = 0; k < s.transform.childCount; k++)
                            {
                                Toggle togg = s.transform.GetChild(k).GetComponent<Toggle>();
                                if (togg != null)
                                {
                                    togg.isOn = true;
                                    togg.interactable = isuse;
                                }
                            }
                            // Each second-level toggle is switched on while its nested toggles are
                            // set, then switched off again.
                            s.isOn = false;
                        }
                    }
                }
            }
            if(firstToggle!=null)
            {
                // The top-level toggles share one ToggleGroup that does not allow all toggles off,
                // so switching this one on turns the others off.
                firstToggle.isOn = true;
                Debug.Log(firstToggle.gameObject.name);

            }
            // Reactivates every child of group, including the panels that switched-off toggles hid
            // through OnButtonClick.
            for (int i = 0; i < group.transform.childCount; i++)
            {
                group.transform.GetChild(i).gameObject.SetActive(true);
            }
           
            StartCoroutine(Wait(firstToggle, lasttogg));
        }



        void BuildList(InterfaceInformation inter)
        {
            if (inter.fatherName == null)
            {
                BuildOne(inter);
            }
            else
            {
                BuildTwo(inter);
            }
        }
        private void BuildOne(InterfaceInformation inter)
        {
            GameObject obj = Instantiate(insButtonLV1);
            string name = inter.interfaceName;
            obj.gameObject.name = name;
            obj.GetComponentInChildren<TMP_Text>().text = name;
            // For example, an 8-character name gets size 12 and a 4-character name gets 16;
            // second-level entries switch at 5 characters instead.
            if (name.Length > 6)
            {
                obj.GetComponentInChildren<TMP_Text>().fontSize = 12;
            }
            else
            {
                obj.GetComponentInChildren<TMP_Text>().fontSize = 16;
            }
            obj.transform.SetParent(group.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            // Added once and shared by all top-level toggles, keeping the default that one toggle
            // stays on.
            if (group.GetComponent<ToggleGroup>() == null)
            {
                group.AddComponent<ToggleGroup>();//找不到父类则设置一个组
            }
            obj.GetComponent<Toggle>().group = group.GetComponent<ToggleGroup>();
            // For a repeated name the button is still made, but it gets no panel and no listener.
            if (!interfaceOBJ.ContainsKey(name))
            {
                GameObject go = Instantiate(insplan);
                go.gameObject.name = obj.name + "_plan";
                go.transform.SetParent(group.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localEulerAngles = Vector3.zero;
                go.transform.localScale = Vector3.one;
                interfaceOBJ[name] = go;//添加进列表

                // The lambda captures name and obj, and it reads the toggle's current isOn, which
                // equals the event argument.
                obj.GetComponent<Toggle>().onValueChanged.AddListener((bool a) => OnButtonClick(name, obj.GetComponent<Toggle>().isOn));
            }
        }
        private void BuildTwo(InterfaceInformation inter)
        {
            GameObject obj = Instantiate(insButtonLV2);
            string fatherName = inter.fatherName.interfaceName;
            string name = inter.interfaceName;
            obj.gameObject.name = name;
            obj.GetComponentInChildren<TMP_Text>().text = name;
            if (name.Length >= 5)
            {
                obj.GetComponentInChildren<TMP_Text>().fontSize = 12;
            }
            else
            {
                obj.GetComponentInChildren<TMP_Text>().fontSize = 16;
            }
            // Second-level buttons are placed inside the parent's panel, and that panel's group
            // allows all its toggles to be off.
            obj.transform.SetParent(interfaceOBJ[fatherName].transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            if (interfaceOBJ[fatherName].GetComponent<ToggleGroup>() == null)
            {
                interfaceOBJ[fatherName].gameObject.AddComponent<ToggleGroup>();
                interfaceOBJ[fatherName].GetComponent<ToggleGroup>().allowSwitchOff = true;
            }
            obj.GetComponent<Toggle>().group = interfaceOBJ[fatherName].GetComponent<ToggleGroup>();
            obj.GetComponent<Toggle>().onValueChanged.AddListener((bool a) => OnButtonClick(name, obj.GetComponent<Toggle>().isOn));
        }


       private void OnButtonClick(string key,bool isOn)
        {
            GameObject go = null;
            // Second-level keys have no panel, so for them only InterfaceDisplay runs.
            if (interfaceOBJ.ContainsKey(key))
            {
                go = interfaceOBJ[key];
            }
            if (go != null)
            {
                go.SetActive(isOn);
            }
            InterfaceDisplay(key, isOn);
        }

        private void InterfaceDisplay(string key,bool isOn)//界面处理
        {
            // Switching off hides nothing, and the lines below still activate this interface and
            // its parent.
            if (isOn)
            {
                //关闭界面
                CloseInterface();
            }
            if (interfaceInformation.ContainsKey(key))
            {
                if (interfaceInformation[key].fatherName != null)//有父节点的打开父节点界面
                {
                    string fatherName = interfaceInformation[key].fatherName.interfaceName;
                    interfaceInformation[fatherName].gameObject.SetActive(true);
                    // Unity treats a destroyed object as equal to null, but ?. does not; assigning
                    // a plain null lets the ?. chain below stop instead of touching a destroyed
                    // button.
                    if(interfaceInformation[fatherName]?.Usebutton==null)interfaceInformation[fatherName].Usebutton = null;
                    if (interfaceInformation[fatherName]?.Usebutton?.GetComponent<Toggle>()!=null)
                    {
                        interfaceInformation[fatherName].Usebutton.GetComponent<Toggle>().isOn = true;
                    }
                }
                interfaceInformation[key].gameObject.SetActive(true);
                if (interfaceInformation[key]?.Usebutton == null) interfaceInformation[key].Usebutton = null;
                if (interfaceInformation[key]?.Usebutton?.GetComponent<Toggle>() != null)
                {
                    interfaceInformation[key].Usebutton.GetComponent<Toggle>().isOn = true;
                }
                //普通界面显示特效 

                if (isOn)
                {
                    // The shake and the title update happen only when switching on.
                    InterfaceShow(interfaceInformation[key]);
                    if (tic!=null)
                    {
                        tic.DisplayTitle(interfaceInformation[key].isUseTitle);
                    }
                }
            }
        }
        private void InterfaceShow(InterfaceInformation interinfo)
        {
            if (interinfo != null && interinfo.windows!=null)
            {
                // DOShakeScale arguments: 0.5 s duration, strength 1, vibrato 10, randomness 90,
                // with fade-out.
                for (int i = 0; i < interinfo.windows.Count; i++)
                {
                    if (interinfo.windows[i] != null)
                        DG.Tweening.ShortcutExtensions.DOShakeScale(interinfo.windows[i].transform, 0.5f, 1f, 10, 90, true); //动效
                }
            }
        }
        #region 版本1.0
        /// <summary>
        /// 关闭所有界面
        /// </summary>
        private void CloseInterface() 
        {
            // Hides every registered interface, including the one about to be shown, which
            // InterfaceDisplay activates again right after this call.
            for (int i = 0; i < interfaceInformation.Count; i++)//遍历界面信息
            {
                //当等于空的时候，将属性设置为空，避免报错
                if (interfaceInformation.ElementAt(i).Value.Usebutton == null)
                    interfaceInformation.ElementAt(i).Value.Usebutton = null;
                if (interfaceInformation?.ElementAt(i).Value?.Usebutton?.GetComponent<Toggle>() != null)
                {
                    //将所有按钮设置为false（不显示）
                    interfaceInformation.ElementAt(i).Value.Usebutton.GetComponent<Toggle>().isOn = false;
                }
                //将所有的界面处隐藏
                interfaceInformation.ElementAt(i).Value.gameObject.SetActive(false);
            }
        }
        #endregion

        /// <summary>
        /// 删除子对象
        /// </summary>
        void DeleteChild()
        {
            // Destroy is deferred, so childCount and the child order do not change during the loop
            // and GetChild(i) reaches each original child; j stops the loop after 501 destroys.
            int j = 0;
            for (int i = 0, count = group.transform.childCount; i < count; i++)
            {
                Destroy(group.transform.GetChild(i).gameObject);
                j++;
                Debug.Log(group.transform.childCount);
                if (j > 500)
                { break; }
            }
        }



        private void Start()
        {

        }

        private void Update()
        {
            // Clears the panels and rebuilds the menu, reusing interfaceInformation from the last
            // LoadData without reloading it.
            if (Input.GetKeyDown(KeyCode.L))
            {
                interfaceOBJ?.Clear();
                ShowButtonUI();
            }
        }
    }
}
