/*
 * Shows a list of string options, marks the one matching the text currently shown on
 * ShowSliderInformation, and reports the choice. OpenSelectWindow gives the group exactly as many
 * visible rows as there are values and writes each value into a row's "Information" text. It shows
 * either the row's "Choice" or "Selected" child and wires the Choice button to OnClick with the
 * row's index. OnClick stores selectIndex, raises OnButtonClick and calls CloseWindow. CloseWindow
 * writes the chosen value back to ShowSliderInformation's text, switches its Toggle off and hides
 * the window. vSave keeps the values so CloseWindow can look up the chosen string.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_SelectWindow : MonoBehaviour
    {
        public GameObject ShowSliderInformation;
        /// <summary>
        /// Index of the matching or clicked row, reset to -1 on each open until a row matches or is
        /// clicked.
        /// </summary>
        public int selectIndex = 0;
        public GameObject option;
        public Transform group;
        string[] vSave;

        public OnPageChange OnButtonClick;

        /// <summary>
        /// 打开选择窗口
        /// </summary>
        /// <param name="windowName">窗口名称</param>
        /// <param name="value">数值集</param>
        public void OpenSelectWindow(string windowName, params string[] value)
        {
            Debug.Log( windowName + "打开：" + value.Length);
            gameObject.SetActive(true);
            // Current text of the display, used to pre-select the matching row. It stays null when
            // the display has no text component.
            string valueName = null;
            if (ShowSliderInformation.GetComponentInChildren<TMP_Text>() != null)
            {
                valueName = ShowSliderInformation.GetComponentInChildren<TMP_Text>().text;
            }
            vSave = value;
            selectIndex = -1;
            //设置标题
            transform.Find("Title").GetComponentInChildren<TMP_Text>().text = windowName;

            ShowSelect(value);

            //设置数据
            for (int i = 0; i < value.Length; i++)
            {
                group.GetChild(i).Find("Information").GetComponent<TMP_Text>().text = value[i];

                //根据当前显示的滑动块数据控制 选中状态
                if (value[i].Trim() == valueName?.Trim())
                {
                    group.GetChild(i).Find("Choice")?.gameObject.SetActive(false);
                    group.GetChild(i).Find("Selected")?.gameObject.SetActive(true);
                    selectIndex = i;
                }
                else
                {
                    group.GetChild(i).Find("Choice")?.gameObject.SetActive(true);
                    group.GetChild(i).Find("Selected")?.gameObject.SetActive(false);
                }
                //监听按钮
                int save = i;

                // Wires the row's Choice button to OnClick(i); a row without one is skipped.
                AddListener(group.GetChild(i).Find("Choice")?.GetComponentInChildren<Button>(), save);
            }
        }

        public void ShowSelect(string[] value)
        {
            //设置显示（子集可能会被回收，所以需要全部显示）
            for (int i = 0; i < group.childCount; i++)
            {
                group.GetChild(i).gameObject.SetActive(true);
            }
            //如果选项大于预制体，增加选项
            if (value.Length > group.childCount)
            {
                int addNumber = value.Length - group.childCount;
                // With no template assigned, the first existing row is cloned. With neither, the
                // method logs an error and adds no rows.
                if (option == null && group.childCount > 0)
                {
                    option = group.GetChild(0).gameObject;
                }
                if (option == null)
                {
                    Debug.LogError("无法创建选项");
                    return;
                }
                for (int i = 0; i < addNumber; i++)
                {
                    GameObject go = GameObject.Instantiate(option);
                    // childCount is read before SetParent, so it equals the clone's future index:
                    // with 3 rows, the first clone gets 3.
                    int index = group.childCount;//用于记录索引
                    // This listener sits on the clone's root Button, separate from the Choice
                    // button that OpenSelectWindow wires.
                    go.GetComponent<Button>()?.onClick.AddListener(() =>
                    {
                        OnClick(index);
                    });
                    go.transform.SetParent(group);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    go.SetActive(true);
                }
            }
            //如果选项小于预制体，则关闭选项
            if (value.Length < group.childCount)
            {
                int closeNumber = value.Length;
                for (int i = 0; i < group.childCount; i++)
                {
                    if (i < closeNumber)
                    {
                        group.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        group.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
        }

        public void AddListener(Button b, int index)
        {
            // Removing all listeners first leaves exactly one OnClick handler on the button, so
            // reopening the window doesn't stack handlers.
            b?.onClick.RemoveAllListeners();
            b?.onClick.AddListener(() =>
            {
                OnClick(index);
            });
        }

        public void OnClick(int index)
        {
            selectIndex = index;

            OnButtonClick?.Invoke(index);
            CloseWindow();
        }

        public void CloseWindow()
        {
            // The chosen value is written back only when selectIndex is a valid index into vSave.
            // Otherwise the display text stays as it was.
            if (ShowSliderInformation.GetComponentInChildren<TMP_Text>() != null && vSave != null && selectIndex >= 0 && selectIndex < vSave.Length)
            {
                ShowSliderInformation.GetComponentInChildren<TMP_Text>().text = vSave[selectIndex];
            }
            if (ShowSliderInformation.GetComponentInChildren<Toggle>() != null)
            {
                ShowSliderInformation.GetComponentInChildren<Toggle>().isOn = false;
            }
            gameObject.SetActive(false);
        }

        void Start()
        {
            //设置按钮
            for (int i = 0; i < group.childCount; i++)
            {
                // Wires the rows present at start with their indices, as OpenSelectWindow does on
                // each open.
                AddListener(group.GetChild(i).Find("Choice")?.GetComponentInChildren<Button>(), i);
                //关闭窗口
                gameObject.SetActive(false);
            }
        }
    }
}
