/*
 * Drives the title bar. On start it shows the project name and wires six toggles; each one closes
 * every content panel and then opens its own, so only one content panel is entered at a time.
 * Entering this panel shows the current user's name and the time, and the clock is then rewritten
 * every frame. A close button reloads the first scene in the build.
 */
using SyvoZo;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitlePanel : BasePanel
{
    [SerializeField]
    private TextMeshProUGUI TextMeshProUGUI;

    [SerializeField]
    private TextMeshProUGUI timeText;

    /// <summary>
    /// 主界面切换按钮
    /// </summary>
    [SerializeField]
    Toggle mainTog;

    /// <summary>
    /// 研发机真是界面切换按钮
    /// </summary>
    [SerializeField]
    Toggle devTog;

    /// <summary>
    /// 系统界面切换按钮
    /// </summary>
    [SerializeField]
    Toggle sysTog;

    /// <summary>
    /// 历史界面切换按钮
    /// </summary>
    [SerializeField]
    Toggle hisTog;

    /// <summary>
    /// 权限界面切换按钮
    /// </summary>
    [SerializeField]
    Toggle perTog;

    [SerializeField]
    Toggle invTog;

    [SerializeField]
    private TextMeshProUGUI projectName;

    protected override void OnStart()
    {
        // Runs the base start first, then labels the project and binds the toggles.
        base.OnStart();

        this.projectName.text = MainInterfaceUI.DataSave.projectName + "管理系统";

        BindBtn();
    }
    /// <summary>
    /// 绑定按钮
    /// </summary>
    private void BindBtn()
    {
        // Each toggle is optional, and a missing reference leaves that panel without a switch.
        // Clearing listeners first keeps a second binding from opening a panel twice, and the isOn
        // check means switching a toggle off does nothing.
        if (mainTog != null)
        {
            mainTog.onValueChanged.RemoveAllListeners();
            mainTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    OnMainPanelClick();
            });
        }

        if (devTog != null)
        {
            devTog.onValueChanged.RemoveAllListeners();
            devTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    OnDevClick();
            });
        }
        if (sysTog != null)
        {
            sysTog.onValueChanged.RemoveAllListeners();
            sysTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    OnSystemClick();
            });
        }
        if (hisTog != null)
        {
            hisTog.onValueChanged.RemoveAllListeners();
            hisTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    OnHistoricalPanel();
            });
        }
        if (perTog != null)
        {
            perTog.onValueChanged.RemoveAllListeners();
            perTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    OnPemissionClic();
            });
        }
        if (invTog != null)
        {
            invTog.onValueChanged.RemoveAllListeners();
            invTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                    OnInventoryPanel();
            });
        }
    }

    public override void OnEnterPanel()
    {

        base.OnEnterPanel();
        // Fills the user label from the permission data and sets the clock right away, so the time
        // is correct before the first Update.
        this.TextMeshProUGUI.text = UISystem.Instance.permission.userName;
        this.timeText.text = DateTime.Now.ToString($"yyyy-MM-dd HH:mm:ss dddd");
    }


    private void Update()
    {
        // The dddd part adds the day name as the current culture spells it.
        this.timeText.text = DateTime.Now.ToString($"yyyy-MM-dd HH:mm:ss dddd");

    }

    #region

    /// <summary>
    /// 关闭当前显示的界面
    /// </summary>
    private void CloseAllPanel()
    {
        // Closes all six content panels, the shown one and the rest, so callers can open one
        // without tracking which was shown.
        UISystem.Instance.GetPanel<MainPanel>().ClosePanel();
        UISystem.Instance.GetPanel<DevPanel>().ClosePanel();
        UISystem.Instance.GetPanel<SystemPanel>().ClosePanel();
        UISystem.Instance.GetPanel<HistoricalPanel>().ClosePanel();
        UISystem.Instance.GetPanel<PermissionPanel>().ClosePanel();
        UISystem.Instance.GetPanel<InventoryPanel>().ClosePanel();
    }
    /// <summary>
    /// 打开进销存界面
    /// </summary>
    public void OnInventoryPanel()
    {
        // Every open handler follows this order: close all, then enter the chosen panel; entering
        // first would close the chosen panel again at once.
        CloseAllPanel();
        UISystem.Instance.GetPanel<InventoryPanel>().OnEnterPanel();

    }
    /// <summary>
    /// 点击打开主界面
    /// </summary>
    public void OnMainPanelClick()
    {
        CloseAllPanel();
        UISystem.Instance.GetPanel<MainPanel>().OnEnterPanel();
    }
    /// <summary>
    /// 打开研发界面
    /// </summary>
    public void OnDevClick()
    {
        CloseAllPanel();
        UISystem.Instance.GetPanel<DevPanel>().OnEnterPanel();
    }
    /// <summary>
    /// 打开系统界面
    /// </summary>
    public void OnSystemClick()
    {
        CloseAllPanel();
        UISystem.Instance.GetPanel<SystemPanel>().OnEnterPanel();
    }
    /// <summary>
    /// 打开权限界面
    /// </summary>
    public void OnPemissionClic()
    {
        CloseAllPanel();
        UISystem.Instance.GetPanel<PermissionPanel>().OnEnterPanel();
    }
    /// <summary>
    /// 打开历史界面
    /// </summary>
    public void OnHistoricalPanel()
    {
        CloseAllPanel();
        UISystem.Instance.GetPanel<HistoricalPanel>().OnEnterPanel();
    }
    /// <summary>
    ///  加载初始界面
    /// </summary>
    public void CloseBtn()
    {
        // Loads build index 0 asynchronously, which replaces the current scene.
        SceneManager.LoadSceneAsync(0);
    }
    #endregion
}
