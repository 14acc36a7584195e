/*
 * Chooses between the AGV path panel and the general path panel by the path's type. The chosen
 * panel is shown and entered, while the other is hidden and exited. Edit clicks are routed to the
 * active panel. Entering a path also sends an event that turns the title button bar off.
 */
using ECS;
using SyvoZo;
using TMPro;
using UI.UIEvents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 轨迹栏目View
/// </summary>
public class PathInfoViewController : MonoBehaviour, IController
{
    [SerializeField] private PathInfoView pathInfoView;
    [SerializeField] private PathInfoView_AGV pathInfoModelAGV;
    MotionSimulationSystem.MotionPathInfo curModel;


    /// <summary>
    /// 进入该栏目
    /// </summary>
    public void OnEnter(MotionSimulationSystem.MotionPathInfo model)
    {
        curModel = model;
        if (model._PathType == MotionSimulationSystem.E_PathType.AGV)
        {
            pathInfoModelAGV.Show();
            pathInfoView.Hide();
            // The general panel is exited as well as hidden, so any edit it had open is left
            // without saving.
            pathInfoView.OnExit();
            pathInfoModelAGV.OnEnter(model);
        }
        else
        {
            pathInfoModelAGV.Hide();
            pathInfoModelAGV.OnExit();
            pathInfoView.Show();
            pathInfoView.OnEnter(model);
        }

        this.SendEvent<EnableTitleBtnBarEvent>(new EnableTitleBtnBarEvent() { IsOn = false });
    }


    /// <summary>
    /// 编辑路径按钮点击事件
    /// </summary>
    public void OnClickEditorBtn()
    {
        if (curModel == null)
        {
            return;
        }

        if (curModel._PathType == MotionSimulationSystem.E_PathType.AGV)
        {
            pathInfoModelAGV.OnClickEditorBtn();
            return;
        }

        pathInfoView.OnClickEditorBtn();
    }

    /// <summary>
    /// 获取当前栏目所处的数据模型
    /// </summary>
    /// <returns></returns>
    public MotionSimulationSystem.MotionPathInfo GetCurModel()
    {
        return curModel;
    }


    /// <summary>
    /// 取消编辑按钮点击事件
    /// </summary>
    public void OnClickCancelBtn()
    {
        // Cancel goes to both panels; the general panel returns at once when it holds no path.
        pathInfoView.OnClickCancelBtn();
        pathInfoModelAGV.OnClickCancelBtn();
    }


      

    /// <summary>
    /// 退出该栏目
    /// </summary>
    public void OnExit()
    {
        // Both panels are hidden and exited, whatever the type of the path that was shown.
        curModel = null;
        pathInfoView.Hide();
        pathInfoModelAGV.Hide();
        pathInfoView.OnExit();
        pathInfoModelAGV.OnExit();
    }

     
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
