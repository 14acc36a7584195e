/*
 * Manages a list of motion path rows under movePathGroup. Each row is a MovePathData holding the
 * row object, its label, and its Preview, Edit and Delete toggles. The newPath button adds a row,
 * reusing a hidden child beyond the live rows when there is one and instantiating movePathPF
 * otherwise. Turning an Edit toggle on or off shows or hides editroPathWindow. Delete asks for
 * confirmation, then hides the row, moves it to the last sibling and drops it from the list. This
 * keeps the live rows as the first children, in list order.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

namespace MainInterfaceUI
{
    public class UI_SimulatedMotionMainWindow : MonoBehaviour
    {
        /// <summary>
        /// 运动路径列表的父级物体
        /// </summary>
        public Transform movePathGroup;
        /// <summary>
        /// 自动移动路径单个预制物体
        /// </summary>
        public GameObject movePathPF;

        public Button newPath;

        public GameObject editroPathWindow;

        public Transform agvEditorGroup;
        public GameObject agvEditorPF;

        private bool isInit;

        public List<Toggle> windowsToggle;

        /// <summary>
        /// -1 means no path is being edited; otherwise this is the number parsed from the edited
        /// row's name.
        /// </summary>
        public int editorPathNumber = -1;

        #region 移动路径
        public List<MovePathData> movePathObjs = new List<MovePathData>();
        #endregion
        
        /// <summary>
        /// 初始化UI窗口
        /// </summary>
        public void InitWindow()
        {
            UpdateOpenWindow();
            editroPathWindow.SetActive(false);
            // Listeners are added on the first call only, while the toggles and the editor window
            // are reset on every call.
            if (isInit) return;
            else isInit = true;
            newPath?.onClick.AddListener(()=>{ AddNewMovePath(); }); //添加点击事件 回调函数
        }

        /// <summary>
        /// 关闭ssx 编辑工具
        /// </summary>
        /// <param name="isOn"></param>
        public void CloseSSXWindows(bool isOn)
        {
            if (!isOn)
            {
                editroPathWindow.SetActive(false);
                TogglesIsOff();
            }
        }

        /// <summary>
        /// Disabling the window hides the editor and switches every row toggle off.
        /// </summary>
        private void OnDisable() { CloseSSXWindows(false); }

        /// <summary>
        /// 初始化 路径界面的状态
        /// </summary>
        public void UpdateOpenWindow()
        {
            //默认 全部打开
            if (windowsToggle != null && windowsToggle.Count > 0)
            {
                for (int i = 0; i < windowsToggle.Count; i++)
                {
                    windowsToggle[i].isOn = true;
                }
                windowsToggle[0].isOn = true; //第一个是总体的控制器
            }
        }

        #region 生成自动导航路径物体
        /// <summary>
        /// 创建自动导航路径物体
        /// </summary>
        /// <returns></returns>
        private GameObject BuildNewMovePath()
        {
            GameObject obj = Instantiate(movePathPF);
            obj.transform.SetParent(movePathGroup);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            //初始化 按钮
            Toggle[] toggles = obj.transform.Find("ButtonGroup").GetComponentsInChildren<Toggle>();
            for (int i = 0; i < toggles.Length; i++)
            {
                AddListener(toggles[i]);
            }
            return obj;
        }

        public void TogglesIsOff(MovePathData p = null)
        {
            for (int i = 0; i < movePathObjs.Count; i++)
            {
                // The row whose index equals p's is skipped, so its toggles keep their state.
                if (p != null && movePathObjs[i]?.index == p.index)//判断当前的数据是现有的数据就不关闭
                {
                    continue;
                }
                TogglesIsOnControl(movePathObjs[i]);
            }
        }

        public void TogglesIsOnControl(MovePathData p,bool isOn = false)
        {
            if (p != null)
            {
                // Setting isOn raises onValueChanged when the value changes, so turning an Edit
                // toggle off here also clears editorPathNumber and hides the editor.
                p.preview.isOn = isOn;
                p.edit.isOn = isOn;
                p.delete.isOn = isOn;
            }
        }
        #endregion

        /// <summary>
        /// 按钮添加监听
        /// </summary>
        private void AddListener(Toggle t)
        {
            // Cleared before the listener is added, so this reset triggers no callback.
            t.isOn = false;
            switch (t.name)
            {
                case "Preview":
                    t.onValueChanged.AddListener(a => { OnPlayClick(t); }); break; //回调函数
                case "Edit":
                    t.onValueChanged.AddListener(a => { OnEditClick(t); });
                    // Edit toggles from all rows join the one ToggleGroup on newPath, so turning
                    // one on can turn the others off.
                    t.group = newPath.GetComponent<ToggleGroup>(); 
                    break; //回调函数
                case "Delete":
                    t.onValueChanged.AddListener(a => { OnDeleteClick(t); }); break; //回调函数
                default: break;
            }
        }

        private void AddNewMovePath(string pathName = null)
        {
            int index;

            if (movePathObjs.Count > 0)
            {
                // The new index is one more than the last row's: with rows 1, 2, 3, deleting 3
                // lets the next row be 3 again, while deleting 2 gives 4.
                index = movePathObjs[movePathObjs.Count - 1].index + 1;
                
                Debug.Log("末位数：" + index);
            }
            else
            {
                index = 1; //从1开始
            }

            if (pathName == null)
            {
                pathName = index.ToString() + "_路径";
            }

            GameObject obj;
            MovePathData p = new MovePathData();

            Debug.Log("开始新建 " + pathName);

            // Children beyond movePathObjs.Count are hidden rows left by deletes; with 3 live rows
            // and 4 children, child 3 is reused and keeps the listeners it got when it was built.
            if (movePathGroup.childCount <= movePathObjs.Count)//直接新增
            {
                obj = BuildNewMovePath();
            }
            else
            {
                obj = movePathGroup.GetChild(movePathObjs.Count).gameObject;
            }
            obj.SetActive(true);

            // The object name is the bare index, which GetNumberToName parses back; the label
            // shows pathName.
            obj.name = index.ToString();//物体名字

            p.obj = obj; //物体
            p.nameString = pathName;//名字 
            p.index = index;//编号
            p.nameText = obj.transform.Find("Name").GetComponent<TMP_Text>();//名字 
            p.nameText.text = pathName;//名字 
            p.preview = obj.transform.Find("ButtonGroup/Preview").GetComponent<Toggle>();//移动按钮
            p.edit = obj.transform.Find("ButtonGroup/Edit").GetComponent<Toggle>();//编辑按钮器
            p.delete = obj.transform.Find("ButtonGroup/Delete").GetComponent<Toggle>();//删除按钮

            movePathObjs.Add(p);

            for (int i = 0; i < movePathObjs.Count; i++)
            {
                Debug.Log("序列：" + movePathObjs[i].index);
            }
        }

        private void OnPlayClick(Toggle thisToggle)
        {
            int pathNumber = GetNumberToName(thisToggle.transform.parent.parent.name);//获取路径编号
            if (thisToggle.isOn)
            {
                Debug.Log("点击了:" + pathNumber + " 的播放");
            }
        }

        private void OnEditClick(Toggle thisToggle)
        {
            int pathNumber = GetNumberToName(thisToggle.transform.parent.parent.name);//获取路径编号
            if (thisToggle.isOn)
            {
                Debug.Log("点击了:" + pathNumber + " 的编辑");
                editorPathNumber = pathNumber;
            }
            else
            {
                Debug.LogWarning("关闭 "+pathNumber);
                editorPathNumber = -1;
            }

            if(editorPathNumber < 0)
            {
                editroPathWindow.SetActive(false);
            }
            else
            {
                editroPathWindow.SetActive(true);
            }
        }

        private void OnDeleteClick(Toggle thisToggle)
        {
            // The sibling index doubles as the list index because live rows are the first
            // children: with rows 1, 2, 3, deleting child 1 leaves list [1, 3] and children [1, 3,
            // hidden 2].
            int pathNumber = thisToggle.transform.parent.parent.GetSiblingIndex();//获取路径编号
            
            if (thisToggle.isOn)
            {
                Debug.Log("点击了:" + pathNumber + " 的删除");
                UI_PopWindowsControl.ins.DoubleSelectionWindow("删除路径不可恢复\n确定删除 " + movePathObjs[pathNumber].nameString + " ？", () => { DeletePath(pathNumber); }, PopType.custom);
                // Resets the toggle at once; the callback this raises sees isOn false and does
                // nothing.
                thisToggle.isOn = false;
            }
        }

        private void DeletePath(int pathNumber)
        {
            if (movePathObjs != null && movePathObjs.Count > 0)
            {
                TogglesIsOnControl(movePathObjs[pathNumber]);
                movePathObjs[pathNumber].obj.SetActive(false);
                // Moving the hidden row last keeps the sibling order equal to the list order and
                // places the row where AddNewMovePath looks for reusable rows.
                movePathObjs[pathNumber].obj.transform.SetSiblingIndex(movePathObjs[pathNumber].obj.transform.parent.childCount - 1);
                movePathObjs.RemoveAt(pathNumber);

                Debug.Log("删除：" + pathNumber + " 剩余：" + movePathObjs.Count);
            }
        }

        /// <summary>
        /// 得到物体的编号
        /// </summary>
        /// <param name="saveName"></param>
        /// <returns></returns>
        private int GetNumberToName(string saveName)
        {
            int number = -1;
            // On a failed parse TryParse sets number to 0, so a failure returns 0, not the -1 set
            // above.
            if (int.TryParse(saveName.Split('_')[0], out number))//控制器的编号 是名字的第一个 _ 之前
            {
                Debug.Log("转换成功：" + saveName +" -> "+ number);
            }
            else
            {
                Debug.LogError("转换失败：" + saveName);
            }
            return number;
        }

    }
    /// <summary>
    /// Per-row record built by AddNewMovePath; index is the same number used as the row object's
    /// name.
    /// </summary>
    public class MovePathData
    {
        public GameObject obj;
        public string nameString;
        public int index;
        public TMP_Text nameText; //只是文本改名

        public Toggle preview;
        public Toggle edit;
        public Toggle delete;
    }
}
