/*
 * Builds the right-hand property panel from entries registered through CreateSelect and stored as
 * windowData[windowID].selectData[windowName][selectName], where selectName is the first data
 * string. Opening a window first returns its container to the pool, then gives it a container if
 * it has none, either a pooled one or a new windowPF instance. It then adds a title listing all
 * group names of that ID and attaches the requested group's controls, each fetched from the pool
 * or a prefab by type and given its callback and values. Closing moves a container and its
 * children back under the pool and drops it from openWindows. InitWindow registers with the ECS
 * interaction system once and empties windowGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;


namespace MainInterfaceUI
{
    public class UI_ModeEditorRightWindowsControl : MonoBehaviour
    {
        public static UI_ModeEditorRightWindowsControl ins;
        bool isInit = false;

        public Dictionary<string, RightWindowData> windowData = new Dictionary<string, RightWindowData>();
        /// <summary>
        /// Containers now shown, mapped to their window ID; pool lookups skip these so a shown
        /// container is not handed out twice.
        /// </summary>
        private Dictionary<GameObject, string> openWindows = new Dictionary<GameObject, string>();

        public GameObject windowPF;
        public GameObject title;
        public GameObject stringTypePF;
        public GameObject inputTypePF;
        public GameObject colorSetPF;
        public GameObject selectPF;
        public GameObject boolSelectPF;
        public GameObject selectWindow;
        public UI_ColorWindow colorWindow;
        public string openColorWindow;
        private GameObject mPool;
        public Transform windowGroup;

        /// <summary>
        /// Looked up by name on first use and again whenever the cached object has been destroyed,
        /// since the Unity null check treats destroyed objects as null.
        /// </summary>
        public GameObject pool
        {
            get
            {
                if (!mPool)
                    return mPool = GameObject.Find("UIPool");
                return mPool;
            }
            set { mPool = value; }
        }

        #region Public

        /// <summary>
        /// Null IDs or names and empty data are ignored. data[0] is the entry key and the whole
        /// array is stored as its values, so calling again with the same first string overwrites
        /// that entry's type, callback and values rather than adding another entry.
        /// </summary>
        public void CreateSelect(_UIEditorItemType type, string windowID, string windowName,
            Action<string> evenCallback, params string[] data)
        {
            if(windowID == null)
                return;
            if(windowName == null)
                return;
           if(data == null || data.Length<1)
                return;

            if (GetSelect(windowID, windowName, data[0])==null)
            {
                CreateNewSelect(windowID ,windowName, data[0]);
            }
            RightWindowSelectData selectData = GetSelect(windowID, windowName, data[0]);

            selectData.windowID = windowID;
            selectData.windowName = windowName;
            selectData.type = type;
            selectData.callBack = evenCallback;
            selectData.value = data;
            OpenWindow(windowID, windowName);
        }

        public void OpenWindow(string windowID, string windowName)
        {
            UpdateSelectData(windowID, windowName);
        }
       

        /// <summary>
        /// Closing this ID first puts its old container and children back in the pool and removes
        /// it from openWindows, which the Add below needs, since Dictionary.Add throws on a key
        /// already present. For an unknown ID the window is closed and nothing opens.
        /// </summary>
        void UpdateSelectData(string windowID ,string windowName)
        {
            CloseWindow(windowID); // 关闭当前窗口

            // 打开新窗口
            if (windowData.ContainsKey(windowID))
            {
                if (windowData[windowID].obj == null)
                {
                    windowData[windowID].obj = CreateWindowObj();
                }

                windowData[windowID].obj.SetActive(true);
                windowData[windowID].obj.transform.SetParent(windowGroup, false);
                windowData[windowID].obj.transform.localPosition = Vector3.zero;
                windowData[windowID].obj.transform.localScale = Vector3.one;
                openWindows.Add(windowData[windowID].obj, windowID);

                List<string> selectGroup = new List<string>();
                for (int i = 0; i < windowData[windowID].selectData.Count; i++)
                    selectGroup.Add(windowData[windowID].selectData.ElementAt(i).Key);
                //先创建标题栏的组
                GameObject tittle = CreateTitleObj();
                tittle.GetComponent<UI_TittleSelect>().SetSelectWidnwo(windowID, windowName, selectGroup.ToArray());
                // Parenting the title before the entries makes it the container's first child.
                tittle.transform.SetParent(windowData[windowID].obj.transform, false);
                tittle.transform.localPosition = Vector3.zero;
                tittle.transform.localScale = Vector3.one;

                
                // windowName must already be a group under this ID, otherwise the indexer throws.
                for (int i = 0; i < windowData[windowID].selectData[windowName].Count; i++)
                {
                    //set components
                    GetSelect(windowData[windowID].selectData[windowName].ElementAt(i).Value); //设置组件类型
                    Transform selectTransform =
                        windowData[windowID].selectData[windowName].ElementAt(i).Value.obj.transform;
                    selectTransform.SetParent(windowData[windowID].obj.transform, false);
                    selectTransform.localPosition = Vector3.zero;
                    selectTransform.localScale = Vector3.one;
                }
            }
        }

        /// <summary>
        /// Reuses the entry's existing control when there is one, but reapplies the callback and
        /// values on every open.
        /// </summary>
        private void GetSelect(RightWindowSelectData data)
        {
            if (data.obj == null)
            {
                data.obj = GetSelectInPool(data.type); //设置组件类型
            }

            data.obj.callBack = data.callBack; //设置回调
            data.obj.InitSelect(data.value);
        }

        /// <summary>
        /// Returns the first pool child whose name equals the type's prefab name, otherwise a new
        /// instance of that prefab.
        /// </summary>
        private UI_RightSelectControl GetSelectInPool(_UIEditorItemType selectType)
        {
            for (int i = 0; i < pool.transform.childCount; i++)
            {
                if (GetSelectPF(selectType).name == pool.transform.GetChild(i).name)
                {
                    return pool.transform.GetChild(i).GetComponent<UI_RightSelectControl>();
                }
            }

            return Instantiate(GetSelectPF(selectType)).GetComponent<UI_RightSelectControl>();
        }

        private GameObject GetSelectPF(_UIEditorItemType selectType)
        {
            switch (selectType)
            {
                case _UIEditorItemType.inputType:
                    return inputTypePF;
                case _UIEditorItemType.selesctType:
                    return selectPF;
                case _UIEditorItemType.colorType:
                    return colorSetPF;
                case _UIEditorItemType.boolType:
                    return boolSelectPF;
                case _UIEditorItemType.textType:
                    return stringTypePF;
            }

            // Types not listed above have no prefab.
            return null;
        }

        private GameObject PoolFindGameObjectWithName(string name)
        {
            for (int i = 0; i < pool.transform.childCount; i++)
            {
                if (pool.transform.GetChild(i).name == name &&
                    !openWindows.ContainsKey(pool.transform.GetChild(i).gameObject))
                {
                    return pool.transform.GetChild(i).gameObject;
                }
            }

            return null;
        }

        private GameObject CreateWindowObj()
        {
            GameObject objAdd = PoolFindGameObjectWithName(windowPF.name);
            // Also refuses a pooled container already owned by another window's data, so each
            // window keeps its own container.
            if (objAdd == null || windowData.Values.Any(w => w != null && w.obj == objAdd))
            {
                objAdd = Instantiate(windowPF);
            }

            objAdd.transform.SetParent(windowGroup);
            objAdd.transform.localPosition = Vector3.zero;
            objAdd.transform.localScale = Vector3.one;
            // Instantiate appends "(Clone)" to names; restoring the prefab name lets
            // PoolFindGameObjectWithName find this container once it is back in the pool.
            objAdd.name = windowPF.name;
            return objAdd;
        }

        private GameObject CreateTitleObj()
        {
            GameObject objAdd = null;
            objAdd = PoolFindGameObjectWithName(title.name);
            if (objAdd == null)
            {
                objAdd = Instantiate(title);
            }

            // Same renaming as for containers, so returned titles can be found again in the pool.
            objAdd.name = title.name;
            return objAdd;
        }

        /// <summary>
        /// Returns null instead of throwing when any level of the nested lookup is missing.
        /// </summary>
        RightWindowSelectData GetSelect(string windowID, string windowName, string selectName)
        {
            if (windowData != null && windowData.ContainsKey(windowID) && windowData[windowID] != null &&
                windowData[windowID].selectData.ContainsKey(windowName) &&
                windowData[windowID].selectData[windowName] != null &&
                windowData[windowID].selectData[windowName].ContainsKey(selectName))
            {
                return windowData[windowID].selectData[windowName][selectName];
            }

            return null;
        }

        /// <summary>
        /// Creates only the missing levels down to the entry; existing entries keep their data.
        /// </summary>
        void CreateNewSelect(string windowID,string windowName, string selectName)
        {
            if (windowData == null)
                windowData = new Dictionary<string, RightWindowData>();
            if (!windowData.ContainsKey(windowID))
                windowData.Add(windowID, new RightWindowData());
            if (windowData[windowID].selectData == null)
                windowData[windowID].selectData = new Dictionary<string, Dictionary<string, RightWindowSelectData>>();
            if (!windowData[windowID].selectData.ContainsKey(windowName))
                windowData[windowID].selectData.Add(windowName, new Dictionary<string, RightWindowSelectData>());
            if (!windowData[windowID].selectData[windowName].ContainsKey(selectName))
                windowData[windowID].selectData[windowName].Add(selectName, new RightWindowSelectData());
        }

        /// <summary>
        /// For each registered window, closes the color window first if it belongs to that ID, then
        /// returns the container to the pool.
        /// </summary>
        public void CloseWindow()
        {
            for (int i = 0; i < windowData.Count; i++)
            {
                if (windowData.ElementAt(i).Value.obj.transform.parent != pool)
                {
                    if(openColorWindow == windowData.ElementAt(i).Key)
                        colorWindow.CloseWindow();
                    DismantlingWindow(windowData.ElementAt(i).Value.obj);
                }
            }
        }

        public void DismantlingWindow(GameObject obj)
        {
            if (obj == null)
                return;

            int num = obj.transform.childCount;
            // Children move from the last index down, because reparenting removes a child and
            // shifts the later indices; with 3 children the order is 2, 1, 0. Entries keep their
            // control references, so the same controls come back on the next open.
            for (int i = 0; i < num; i++)
                obj.transform.GetChild(num - (i + 1)).SetParent(pool.transform);
            obj.transform.SetParent(pool.transform);
            if (openWindows.ContainsKey(obj))
            {
                openWindows.Remove(obj);
            }
        }

        /// <summary>
        /// Unknown IDs are ignored.
        /// </summary>
        public void CloseWindow(string widnowId)
        {
            if (windowData.ContainsKey(widnowId))
            {
                if(openColorWindow == widnowId)
                    colorWindow.CloseWindow();
                DismantlingWindow(windowData[widnowId].obj);
            }
        }

        /// <summary>
        /// Only entries whose control exists, that is whose window has been opened at least once,
        /// are updated; others are skipped without notice.
        /// </summary>
        public void SetSelect(string windowID, string windowName, string selectName, string data)
        {
            RightWindowSelectData selectdata = GetSelect(windowID, windowName, selectName);
            if (selectdata != null && selectdata.obj != null)
            {
                selectdata.obj.ChangeValuePublic(data);
            }
        }

        /// <summary>
        /// Same rule as SetSelect: entries without a control are skipped.
        /// </summary>
        public void SetIsUse(string windowID, string windowName, string selectName, bool isUse)
        {
            RightWindowSelectData selectdata = GetSelect(windowID, windowName, selectName);
            if (selectdata != null && selectdata.obj != null)
            {
                selectdata.obj.ChangeEnable(isUse);
            }
        }

        #endregion


        private void Start()
        {
        }

        /// <summary>
        /// Runs once: isInit is set only after registration succeeds, so an early return for a
        /// missing coordinator or system lets a later call retry. Existing containers go back to
        /// the pool before whatever remains under windowGroup is destroyed.
        /// </summary>
        public void InitWindow()
        {
            if(isInit)
                return;
            if(Singleton<ECS.Coordinator>.Instance==null)
                return;
            var ins = Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.InteractionsSystem>();
            if (ins == null)
                return;
          
            
            ins.RegisterTheEditorUI(this);
            CloseWindow();
            int num = windowGroup.transform.childCount;
            for (int j = 0; j < num; j++)
                Destroy(windowGroup.transform.GetChild(num - j - 1).gameObject);
            isInit = true;
        }
    }

    /// <summary>
    /// Data for one window ID, holding the group name to entry key to entry map and the window's
    /// container object.
    /// </summary>
    public class RightWindowData
    {
        /// <summary>
        /// a dictionary of windows
        /// </summary>
        public Dictionary<string, Dictionary<string, RightWindowSelectData>> selectData;

        public GameObject windowGrop;
        public GameObject obj;
    }

    /// <summary>
    /// One control entry: obj is created on its first open and reused afterwards, and value keeps
    /// the full data array whose first element is the entry key.
    /// </summary>
    public class RightWindowSelectData
    {
        public _UIEditorItemType type;
        public UI_RightSelectControl obj = null;
        public Action<string> callBack; //回调

        public string[] value; //content

        public string windowID;
        public string windowName;
    }
}
