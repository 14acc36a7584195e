/*
 * Runs the startup sequence. On entry it resets the counter and asks the model manager, GameMode
 * and the camera manager to prepare the scene. It then starts a coroutine that steps a percent
 * label from 0 to 99. When the count reaches 100, the coroutine opens the main and title panels,
 * closes this panel, and only then registers GameMode's listeners.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LoadPanel : BasePanel
{

    [SerializeField]
    private TextMeshProUGUI process;
    private int processNum;

    /// <summary>
    /// The preview scene's first page: it registers as every page does, then opens at once.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        OnEnterPanel();
    }

    public override void OnEnterPanel()
    {
        base.OnEnterPanel();
        processNum = 0;

        PreviewMode.Model.PreviewModelsManager.Instance.LoadDevice();
        GameMode.Instance.FixedMap();
        GameMode.Instance.FixedTag();
        SyvoZo.CameraMgr.Instance.CheckCamera();

        StartCoroutine("OnLoad");
    }

    IEnumerator OnLoad()
    {
        while (processNum < 100)
        {
            process.text = processNum.ToString() + "%";
            processNum += 1;
            // The wait uses real time, so the progress keeps moving even when Time.timeScale is
            // zero. The 100 steps take at least one second.
            yield return new WaitForSecondsRealtime(0.01f);
        }
        if (processNum >= 100)
        {
            UISystem.Instance.GetPanel<MainPanel>().OnEnterPanel();
            UISystem.Instance.GetPanel<TitlePanel>().OnEnterPanel();
            ClosePanel();

            GameMode.Instance.AddListener();

            yield break;

        }

    }
}
