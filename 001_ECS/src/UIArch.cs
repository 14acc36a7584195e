/*
 * Sets up the UI architecture. Init registers the app settings, two models, three systems and a
 * utility, then tries to register a Windows file association, logging rather than throwing when
 * that fails. Open starts the UI system and then stores the queried UI root scale in GlobalData.
 */
using SyvoZo;
using UnityEngine;

public class UIArch : Architecture<UIArch>
{
    public float AspectRatio = 16.0f / 9;
    protected override void Init()
    {
        RegisterModel(AppSetting.LoadSetting());
        RegisterModel(new GoodSpeciModelMgr());
        RegisterSystem(UISystem.Instance);
        RegisterSystem(new MultiLanguageSystem());
        RegisterUtility(new AppSettingUtility());
        RegisterSystem(new _3D.Model.FbxImportSystem());
        try
        {
            // Associate throws when the association already exists or the process is not elevated,
            // so this catch makes it a best-effort step on each start.
            Associate();
        }
        catch (System.Exception e)
        {
            Debug.Log("注册失败：" + e.Message);
        }

    }
    /// <summary>
    /// 实现文件与本软件的关联。
    /// </summary>
    public void Associate()
    {
        // _類型 is the file extension key, and _應用 is the ProgID that key points to under
        // HKEY_CLASSES_ROOT.
        string _類型 = ".zh";
        string _應用 = "galtazoZH";
        if (Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(_類型, false) != null)
        {
            throw new System.Exception("已存在该项配置无需再次配置");
        }
        else
        {
            var principal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
            if (principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator) == false)
            {
                throw new System.Exception("请以管理员身份运行");
            }

        }
        using (var _類 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(_類型))
        {
            // The extension key's default value names the ProgID, and the ProgID key then gives
            // the description, the icon and the open command.
            _類.SetValue("", _應用);

        }

        using (var _项 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(_應用))
        {
            _项.SetValue("", "galtazoZH save file");
            _项.CreateSubKey("DefaultIcon").SetValue("", Application.streamingAssetsPath + "\\saveIco.ico");
            Debug.Log(Application.streamingAssetsPath + "\\saveIco.ico");
            // The command value is the executable path followed by "%1", so Windows passes the opened
            // file as the first argument.
            _项.CreateSubKey("Shell\\Open\\Command").SetValue("", "\"" + System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + "\" \"%1\"");
            Debug.Log(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
        }
    }
    public static async System.Threading.Tasks.Task Open(GameObject mono = null)
    {
        await Architecture<UIArch>.Interface.GetSystem<UISystem>().OpenSystem(null);
        GlobalData.UICanvasScale = await Architecture<UIArch>.Interface.SendQuery(new QueryAPI.QueryUIRootScale());
    }

}
