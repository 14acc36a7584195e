/*
 * Popup for reordering, adding, renaming and deleting model groups. OnInit and OnInitList build
 * originMap from the model catalogue: each distinct subClass gets the groupIndex of its first
 * model, plus "未分组" at 0 if absent. They copy it into currentMap and recreate one GroupChild row
 * per group except "未分组". Up and Down call OnUpDate, which swaps indices in currentMap only and
 * redraws; OnConfirm sends currentMap to FBXModelSystem.
 */
using SyvoZo;
using ComsAPI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GroupView : AbstractPopWindow, IController
{
    [SerializeField] Transform content;
    [SerializeField] PopWindow popWindow;
    [SerializeField] GroupChild groupChildPrefab;

    List<GroupChild> groupChildren;

    Dictionary<string, int> originMap;

    Dictionary<string, int> currentMap;

    [SerializeField]GameObject tipsTest;

    /// <summary>
    /// Same rebuild as OnInitList, plus the popup's entrance animation.
    /// </summary>
    public void OnInit()
    {
        popWindow.OnEnter(Ease.OutBack);
        originMap = new Dictionary<string, int>();

        var groups = FBXModelSystem.FBXModelListData.Select(x => x.subClass).Distinct().ToList();

        // The hint shows when the catalogue has no groups or only "未分组".
        if (groups.Count == 1 && groups[0] == "未分组" || groups.Count == 0)
        {
            tipsTest.Show();
        }
        else
        {
            tipsTest.Hide();
        }

        foreach (var groupName in groups)
        {
          // Find returns the first model with this subClass, so its groupIndex stands for the
          // whole group.
          int index =  FBXModelSystem.FBXModelListData.Find(x => x.subClass == groupName).groupIndex;
            originMap.Add(groupName, index);
        }
        if (!originMap.ContainsKey("未分组"))
        {
            originMap.Add("未分组", 0);
        }

        currentMap = originMap.Copy();

        if (groupChildren == null)
        {
            groupChildren = new List<GroupChild>();
        }

        // Old rows are destroyed before new ones are made, so each rebuild starts from an empty
        // list.
        foreach (var item in groupChildren)
        {
            Destroy(item.gameObject);
        }

        groupChildren.Clear();
        for (int i = 0; i < currentMap.Keys.ToList().Count; i++)
        {
            if (currentMap.Keys.ToList()[i] == "未分组")
            {
                continue;
            }

            GroupChild temp = Instantiate(groupChildPrefab, content);
            temp.Show();

            // Rows follow the map's key order and receive the total key count, which includes
            // "未分组"; that count caps Down at count-1.
            temp.SetData(currentMap[currentMap.Keys.ToList()[i]], currentMap.Keys.ToList().Count, currentMap.Keys.ToList()[i], OnUpDate, OnInitList);
            groupChildren.Add(temp);
        }
        
    }

    /// <summary>
    /// Rebuilds from the catalogue, so any reordering not yet confirmed is dropped; rows call this
    /// after a rename or delete.
    /// </summary>
    public void OnInitList()
    {
        originMap = new Dictionary<string, int>();

        var groups = FBXModelSystem.FBXModelListData.Select(x => x.subClass).Distinct().ToList();

        if (groups.Count == 1 && groups[0] == "未分组" || groups.Count == 0)
        {
            tipsTest.Show();
        }
        else
        {
            tipsTest.Hide();
        }

        foreach (var groupName in groups)
        {
            int index = FBXModelSystem.FBXModelListData.Find(x => x.subClass == groupName).groupIndex;
            originMap.Add(groupName, index);
        }
        if (!originMap.ContainsKey("未分组"))
        {
            originMap.Add("未分组", 0);
        }

        currentMap = originMap.Copy();

        if (groupChildren == null)
        {
            groupChildren = new List<GroupChild>();
        }

        foreach (var item in groupChildren)
        {
            Destroy(item.gameObject);
        }

        groupChildren.Clear();
        for (int i = 0; i < currentMap.Keys.ToList().Count; i++)
        {
            if (currentMap.Keys.ToList()[i] == "未分组")
            {
                continue;
            }

            GroupChild temp = Instantiate(groupChildPrefab, content);
            temp.Show();

            temp.SetData(currentMap[currentMap.Keys.ToList()[i]], currentMap.Keys.ToList().Count, currentMap.Keys.ToList()[i], OnUpDate, OnInitList);
            groupChildren.Add(temp);
        }
    }
    public void AddGroup()
    {
        // The new group goes straight into the catalogue, and the rebuild also drops unconfirmed
        // reordering.
        FBXModelSystem.AddGroup("新建分组");

        OnInitList();
    }
    //上移，下移，删除
    public void OnUpDate(string groupName,int index,string deleteName="")
    {
        int currentIndex = currentMap[groupName];

        //找到目标序号对应的元素，与选中的元素交换序号
        for (int i = 0; i < currentMap.Keys.ToList().Count; i++)
        {
            if (currentMap[currentMap.Keys.ToList()[i]] == index)
            {
                currentMap.Set(currentMap.Keys.ToList()[i], currentIndex, true);
                break;
            }
        }

        currentMap.Set(groupName, index, true);

        // Sorting by index before rebuilding makes the row order follow the new indices.
        currentMap = currentMap.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

        var tempList = currentMap.Keys.ToList();
        if (!string.IsNullOrEmpty(deleteName))
        {
            currentMap.Remove(deleteName);
        }

        if (groupChildren == null)
        {
            groupChildren = new List<GroupChild>();
        }

        foreach (var item in groupChildren)
        {
            Destroy(item.gameObject);
        }

        groupChildren.Clear();
        for (int i = 0; i < tempList.Count; i++)
        {
            if (tempList[i] == "未分组")
            {
                continue;
            }

            GroupChild temp = Instantiate(groupChildPrefab, content);
            temp.Show();

            temp.SetData(currentMap[tempList[i]], tempList.Count, tempList[i], OnUpDate, OnInitList);
            groupChildren.Add(temp);
        }
    }

    public void OnConfirm()
    {
        // currentMap is passed whole, including "未分组".
        FBXModelSystem.ChangeGroup(currentMap);
       this.SendCommand<ReloadModelSelectScrollViewCom>();
        popWindow.OnExit();
    }
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }

}
