/*
 * Collects a name and a path type for a new motion path, checks the name, creates the path through
 * MotionSimulationSystem, then hides the view and passes the new path to a registered callback.
 * Call OnEnter to show the view with an empty name, and register the callback through
 * AddSaveSuccessEvent before saving.
 */
using System;
using ECS;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AddSimPathView : MonoBehaviour, IController
{
    
    [SerializeField] private TMP_InputField nameInput;  //路径名称
    [SerializeField] private TMP_Dropdown goodsTypeDropdown;  //路径类型
    /// <summary>
    /// Holds a single callback, so each AddSaveSuccessEvent call replaces the previous one instead
    /// of adding to it.
    /// </summary>
    private Action<MotionSimulationSystem.MotionPathInfo> OnSaveSuccessEvent;

    public void OnEnter()
    {
        gameObject.Show();
        nameInput.text = "";
    }
    
    public void AddSaveSuccessEvent(Action<MotionSimulationSystem.MotionPathInfo> callback)
    {
        OnSaveSuccessEvent = callback;
    }


    /// <summary>
    /// An empty name or a name that already exists shows a tip and leaves the view open. The
    /// dropdown's option index is cast straight to E_PathType, so option i selects the enum member
    /// whose value is i.
    /// </summary>
    public void SaveSku()
    {
        var motionMgr = Coordinator.Instance.GetSystem<ECS.MotionSimulationSystem>();

        if (string.IsNullOrEmpty(nameInput.text))
        {
            MsgTipExtends.SendMsgTipCom(this, 20041, ShowStyleEnum.ModelView);
            return;
        }

        if (motionMgr.IsExistsOfTheMotionPathName(nameInput.text))
        {
            MsgTipExtends.SendMsgTipCom(this, 20149, ShowStyleEnum.ModelView);
            return;
        }
        var info = motionMgr.CreateTheNewMotion((ECS.MotionSimulationSystem.E_PathType)goodsTypeDropdown.value, nameInput.text);
        
        // The view is hidden before the callback runs, so the callback already sees it closed.
        gameObject.Hide();
        OnSaveSuccessEvent?.Invoke(info);
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
