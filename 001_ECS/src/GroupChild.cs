/*
 * One row of the group list: it shows a group's index and name and reports moves, renames and
 * deletes back to the view through the callbacks handed to SetData. Up and Down keep the index
 * within 1 to count-1 and pass the new value to the update callback. Rename and delete change the
 * model catalogue and then call InitList to rebuild the rows.
 */
using SyvoZo;
using ComsAPI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GroupChild : MonoBehaviour, IController
{
    [SerializeField] Button up;
    [SerializeField] Button down;
    [SerializeField] Button delete;
    [SerializeField] TMP_InputField nameInput;
    [SerializeField] TextMeshProUGUI indexText;

    int mIndex;
    int mCount;
    string mGroupName;

    Action<string, int,string> mFun;

    Action InitList;
    public void ShowDelete()
    {
        delete.gameObject.SetActive(true);
    }
    public void HideDelete()
    {
        delete.gameObject.SetActive(false);
    }

    public void SetData(int index, int count, string groupName, Action<string, int, string> update, Action InitList)
    {
        this.InitList = InitList;
        mFun = update;
        mIndex = index;
 
        indexText.text = mIndex.ToString();

        // Up stops at index 1 and Down at count-1, so the matching buttons are disabled at those
        // ends.
        if (index == 1)
        {
            up.interactable = false;
        }
        else
        {
            up.interactable=true;
        }

        if (index == count-1)
        {
            down.interactable = false;
        }
        else
        {
            down.interactable = true;
        }

        mCount=count;
        mGroupName = groupName;
        nameInput.text = groupName;
        // Editing the name renames the group in the catalogue; the view then rebuilds its rows.
        nameInput.onEndEdit.RemoveAllListeners();
        nameInput.onEndEdit.AddListener(newName =>
        {
            if (string.IsNullOrEmpty(newName) || newName == groupName) return;
            FBXModelSystem.ChangeGroupName(groupName, newName);
            InitList();
        });
    }

    public void Up()
    {
        if (mIndex>1)
        {
            mIndex--;
            mFun(mGroupName,mIndex,"");
        }
    }

    public void Down()
    {
        if (mIndex < mCount-1)
        {
            mIndex++;
            mFun(mGroupName, mIndex,"");
        }
    }
    public void Delete()
    {
        this.SendMsgTipCom(() => { 
            // Deletes by the field's current text, and only when the tip's callback runs.
            FBXModelSystem.DeleteGroup(nameInput.text);
            InitList();
            this.SendCommand<ReloadModelSelectScrollViewCom>();

        }, 20159);
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
