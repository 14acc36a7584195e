/*
 * Fills the project screen. At start it reads the .db files in GlobalData._ScenePath and places
 * one clickable item per file in a four-column grid under the third child. It then moves the
 * separate _NewCreateItem into the next free slot. Clicking any item stores a name in
 * GlobalConfig.SceneName, switches to editor mode and loads build scene 1. Two toggles swap
 * between the scene panel and the UI panel, and Escape quits the application.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using DG.Tweening;
using EditorMode.UI.RightTools;
using EditorMode;

namespace EditorMode.UI.LoginScene
{
    public class ProjectManager : MonoBehaviour
    {
        /// <summary>
        /// Prefab cloned once for each scene file found.
        /// </summary>
        public GameObject _SceneItemObj;

        [SerializeField] private Toggle _sceneMgr;       // 切换场景管理的按钮
        [SerializeField] private Toggle _uiMgr;          // 切换UI管理的按钮


        [SerializeField] private GameObject _sceneContent;  // 场景管理的内容
        [SerializeField] private GameObject _uiContent;     // UI管理的内容


        /// <summary>
        /// Existing item placed after the file items; it is moved, not cloned.
        /// </summary>
        public RectTransform _NewCreateItem;

        private RectTransform _contentTransf;   // 场景内容面板

        private Vector2 _defaultItemPos;    // 内容item的默认位置


        private void Start()
        {
            OnInitializedManager();

            BindBtn();
        }

        private void Update()
        {
            // ESC
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// 按钮绑定
        /// </summary>
        private void BindBtn()
        {
            // Reacts only when a toggle turns on, so the off event of the other toggle changes
            // nothing.
            _sceneMgr.onValueChanged.AddListener((bool isOn) => 
            {
                if (isOn == true)
                {
                    ChangeSeneMgr();
                }
            });

            _uiMgr.onValueChanged.AddListener((bool isOn) => 
            {
                if (isOn == true)
                {
                    ChangeUIMgr();
                }
            });
        }

        /// <summary>
        /// 切换UI管理
        /// </summary>
        private void ChangeUIMgr()
        {
            _sceneContent.gameObject.SetActive(false);
            _uiContent.gameObject.SetActive(true);
        }

        /// <summary>
        /// 进入场景管理
        /// </summary>
        private void ChangeSeneMgr()
        {
            _sceneContent.gameObject.SetActive(true);
            _uiContent.gameObject.SetActive(false);
        }

        #region 项目功能
        /// <summary>
        /// 初始化登录界面的管理界面
        /// </summary>
        public void OnInitializedManager()
        {
            // The content panel must be the third child of this object.
            _contentTransf = transform.GetChild(2).GetComponent<RectTransform>();

            _defaultItemPos = new Vector2(200.0f, -200.0f);

            // Uses the non-recursive overload, so only the top folder is searched.
            List<FileInfo> t_files = GetFile(GlobalData._ScenePath, ".db");

            int i = 0;

            int t_vertical = 0;

            int t_Horizontal = 0;

            for (; i < t_files.Count; i++)
            {
                GameObject t_item = GameObject.Instantiate(_SceneItemObj, _contentTransf);

                RectTransform t_itemRectTransf = t_item.GetComponent<RectTransform>();

                // The row is i / 4 and the column is i mod 4, with cells 300 apart starting at
                // (200, -200); i = 5 lands in row 1, column 1, at (500, -500).
                t_vertical = i / 4;
                t_Horizontal = i - (t_vertical * 4);
                t_itemRectTransf.anchoredPosition = _defaultItemPos + new Vector2(t_Horizontal * 300, t_vertical * -300);

                Button t_btn = t_item.GetComponent<Button>();

                if (t_btn != null)
                {
                    // A fresh copy of i for each iteration. Otherwise the lambda would see the
                    // shared i, which ends at t_files.Count, and would index past the list.
                    int t_int = i;
                    t_btn.onClick.AddListener(delegate ()
                    {
                        Event_OnClickSceneItem(t_files[t_int].Name);
                    });

                    // The label is set only when the item has a Button, and it must be the item's
                    // first child.
                    TextMeshProUGUI t_textMeshProUGUI = t_itemRectTransf.GetChild(0).GetComponent<TextMeshProUGUI>();
                    if (t_textMeshProUGUI != null)
                    {
                        t_textMeshProUGUI.text = t_files[t_int].Name;
                    }
                }
            }

            // i now equals the file count, so the create item takes the slot after the last file;
            // with 3 files it sits at (1100, -200).
            t_vertical = i / 4;
            t_Horizontal = i - (t_vertical * 4);
            _NewCreateItem.anchoredPosition = _defaultItemPos + new Vector2(t_Horizontal * 300, t_vertical * -300);

            Button t_newCreatebtn = _NewCreateItem.GetComponent<Button>();

            if (t_newCreatebtn != null)
            {
                t_newCreatebtn.onClick.AddListener(delegate ()
                {
                    // Passes an empty name, instead of a file name, to the same handler.
                    Event_OnClickSceneItem("");
                });

                TextMeshProUGUI t_textMeshProUGUI = _NewCreateItem.GetChild(0).GetComponent<TextMeshProUGUI>();
                if (t_textMeshProUGUI != null)
                {
                    t_textMeshProUGUI.text = "新建";
                }
            }
        }
        #endregion

        /// <summary>
        /// 点击选中的Item
        /// </summary>
        private void Event_OnClickSceneItem(string t_name)
        {
            // The scene name and play mode are written before the asynchronous load starts, so
            // scene 1 finds them already set.
            GlobalConfig.SceneName.Value = t_name;

            GlobalConfig.GetPlayMode = PlayMode.Editor;

            SceneManager.LoadSceneAsync(1);
        }

        /// <summary>
        /// Preview entry: sets a fixed scene name and preview mode, then loads build scene 2.
        /// </summary>
        public void TestOnEnterPreview()
        {
            GlobalConfig.SceneName.Value = "2023-10-16-13-44";

            GlobalConfig.GetPlayMode = PlayMode.Preview;

            SceneManager.LoadSceneAsync(2);
        }


        /// <summary>
        /// 获取文件夹下全部指定扩展名文件
        /// </summary>
        /// <param name="path">文件夹路径</param>
        /// <param name="extName">指定扩展名</param>
        /// <returns></returns>
        private List<FileInfo> GetFile(string path, string extName)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);    // 定义一个DirectoryInfo对象

                FileInfo[] files = dir.GetFiles();      // 获取文件夹下所有文件

                // Capacity is the total file count, the most the list can hold.
                List<FileInfo> lst = new List<FileInfo>(files.Length);

                if (files.Length != 0)
                {
                    foreach (FileInfo file in files) // 遍历文件
                    {
                        // Case-insensitive check that the file's extension occurs inside extName,
                        // not that the two are equal.
                        if (extName.ToLower().IndexOf(file.Extension.ToLower()) >= 0)
                        {
                            lst.Add(file);
                        }
                    }
                }

                return lst;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取文件夹下及子文件夹下全部指定扩展名文件
        /// </summary>
        /// <param name="path">文件夹路径</param>
        /// <param name="extName">指定扩展名</param>
        /// <returns></returns>
        private List<FileInfo> GetFile(string path, string extName, List<FileInfo> lst)
        {
            try
            {
                // Recursive variant: it adds matches to the caller's list, then descends into each
                // subfolder, so results come folder by folder, depth first, and the same list is
                // returned.
                string[] folders = Directory.GetDirectories(path);          // 获取文件夹下所有文件夹名
                DirectoryInfo dir = new DirectoryInfo(path);    // 定义一个DirectoryInfo对象
                FileInfo[] files = dir.GetFiles();      // 获取文件夹下所有文件

                // A folder with no files and no subfolders adds nothing.
                if (files.Length != 0 || folders.Length != 0)
                {
                    foreach (FileInfo file in files) // 遍历文件
                    {
                        if (extName.ToLower().IndexOf(file.Extension.ToLower()) >= 0)
                        {
                            lst.Add(file);
                        }
                    }
                    foreach (string f in folders) // 遍历文件夹
                    {

                        GetFile(f, extName, lst);     // 递归遍历文件夹
                    }
                }

                return lst;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
