/*
 * Handles the help menu: it opens a contact web page, opens a PDF manual from StreamingAssets
 * through the system handler, and pushes the version-information popup.
 */
using SyvoZo;
using UnityEngine;

public class UIHelpOperationView : MonoBehaviour, SyvoZo.IController
{
    public void ContactUs()
    {
        Application.OpenURL("https://contact.example/#/zh");
    }

    public SyvoZo.IArchitecture GetArchitecture()
    {

        return UIArch.Interface;
    }

    public void OpenUserManual()
    {
        // The manual is opened by its full local path, so the operating system chooses the viewer.
        var path = System.IO.Path.Combine(Application.streamingAssetsPath, "sunner智画.pdf");
        Application.OpenURL(path);
    }

    /// <summary>
    /// 版本信息
    /// </summary>
    public async void OpenVersionMessageAsync()
    {
        var window = await this.GetSystem<UISystem>().PushPopWindow<VersionMsg>("VersionMsg");
        window.OnEnter();

    }
}
