using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyvoZo;
using UnityEngine;

/// <summary>
/// Lazily created process-wide singleton; the getter does no locking, so it assumes single-threaded
/// (main thread) access. Registered with UIArch, it also keeps the stack of pushed panels and of
/// pop windows under the UI root.
/// </summary>
public class UISystem : AbstractSystem
{
    private static UISystem instance;
    public static UISystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UISystem();
            }
            return instance;
        }
    }

    /// <summary>
    /// 当前用户名
    /// </summary>
    public string UserName { get; private set; }

    /// <summary>
    /// 当前用户权限
    /// </summary>
    public Permission permission { get; private set; }

    /// <summary>
    /// Replaces the whole permission record; only the user name and password come from the caller,
    /// the remaining fields are fixed values.
    /// </summary>
    public void SetUserName(string userName, string passWord)
    {
        UserName = userName;
        permission = new Permission
        {
            userName = userName,
            passWord = passWord,
            phone = "138888888",
            gender = Gender.男,
            name = "测试员",
        };
    }

    public void SetPermission(Permission permission)
    {
        this.permission = permission;
    }

    /// <summary>
    /// ui面板管理
    /// </summary>
    public Dictionary<string, BasePanel> mUIPanel { get; private set; }
    /// <summary>
    /// 设置panel
    /// </summary>
    /// <param name="panel"></param>
    public void SetPanel(string name, BasePanel panel)
    {
        // The panel map is created on first registration, so both GetPanel overloads must tolerate
        // a null map before any panel is added.
        if (mUIPanel == null)
        {
            mUIPanel = new Dictionary<string, BasePanel>();
        }
        UnityEngine.Debug.Log(name + "加入ui管理类");
        //新窗口进来前，先关闭
        if (mUIPanel.ContainsKey(name))
        {
            // Registering a name that is already present clears every panel, not just that entry,
            // so all earlier registrations are dropped before the new one is added.
            mUIPanel.Clear();
        }
        mUIPanel.Add(name, panel);
    }
    public BasePanel GetPanel(string name)
    {
        if (mUIPanel == null)
        {
            UnityEngine.Debug.Log("map == null");
            return null;
        }
        if (!mUIPanel.ContainsKey(name))
        {
            UnityEngine.Debug.Log(name + "== null");
            return null;
        }
        return mUIPanel[name];
    }
    public T GetPanel<T>() where T : BasePanel
    {
        if (mUIPanel == null)
        {
            UnityEngine.Debug.LogError("map == null");
            return default(T);
        }
        //泛型里面的名字，和存面板的名字实质一样
        if (!mUIPanel.ContainsKey(typeof(T).Name))
        {
            UnityEngine.Debug.LogError(typeof(T).Name + "== null");
            return default(T);
        }
        // A stored panel of a different type yields null from the cast, and null is what is
        // returned.
        T value = mUIPanel[typeof(T).Name] as T;

        if (value != null)
        {
            return value;
        }
        return default(T);
    }

    /// <summary>
    /// The canvas that pushed panels and pop windows are placed under; made by OpenSystem.
    /// </summary>
    public GameObject UiRoot { get; private set; }

    /// <summary>
    /// Pushed panels, the top one last.
    /// </summary>
    public List<BasePanel> PanelStack { get; } = new List<BasePanel>();

    private readonly List<AbstractPopWindow> mPopWindowStack = new List<AbstractPopWindow>();

    protected override void OnInit()
    {
    }

    public override Task OpenSystem(object parma = null)
    {
        if (UiRoot == null)
        {
            UiRoot = Object.Instantiate(Resources.Load<GameObject>("UIRoot"));
            UiRoot.name = "UIRoot";
            Object.DontDestroyOnLoad(UiRoot);
        }
        return Task.CompletedTask;
    }

    public override void CloseSystem()
    {
        while (mPopWindowStack.Count > 0)
        {
            PopCurPopWindow();
        }
        while (PanelStack.Count > 0)
        {
            PopTopPanel();
        }
    }

    /// <summary>
    /// Pauses the top panel and enters the panel of type T on top of it. A panel is made from the
    /// Resources prefab named after its type on first use and kept under that name for later pushes.
    /// </summary>
    public Task PushPanel<T>() where T : BasePanel
    {
        var panel = mUIPanel != null && mUIPanel.TryGetValue(typeof(T).Name, out var known) ? known as T : null;
        if (panel == null)
        {
            panel = CreateUnderRoot<T>(typeof(T).Name);
            SetPanel(typeof(T).Name, panel);
        }
        if (PanelStack.Count > 0)
        {
            PanelStack[PanelStack.Count - 1].OnPause();
        }
        PanelStack.Remove(panel);
        PanelStack.Add(panel);
        panel.OnEnter();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Exits the top panel and resumes the one below it.
    /// </summary>
    public void PopTopPanel()
    {
        if (PanelStack.Count == 0)
        {
            return;
        }
        var panel = PanelStack[PanelStack.Count - 1];
        PanelStack.RemoveAt(PanelStack.Count - 1);
        panel.OnExit();
        if (PanelStack.Count > 0)
        {
            PanelStack[PanelStack.Count - 1].OnResume();
        }
    }

    /// <summary>
    /// Enters the pop window of type T above everything; the one already made under that name is
    /// used again.
    /// </summary>
    public Task<T> PushPopWindow<T>(string name = null) where T : AbstractPopWindow
    {
        name ??= typeof(T).Name;
        var window = UiRoot.GetComponentsInChildren<T>(true).FirstOrDefault(item => item.name == name)
                     ?? CreateUnderRoot<T>(name);
        mPopWindowStack.Remove(window);
        mPopWindowStack.Add(window);
        window.OnEnter();
        return Task.FromResult(window);
    }

    public void PopCurPopWindow()
    {
        if (mPopWindowStack.Count == 0)
        {
            return;
        }
        var window = mPopWindowStack[mPopWindowStack.Count - 1];
        mPopWindowStack.RemoveAt(mPopWindowStack.Count - 1);
        window.OnExit();
    }

    private T CreateUnderRoot<T>(string name) where T : Component
    {
        var obj = Object.Instantiate(Resources.Load<GameObject>(name), UiRoot.transform, false);
        obj.name = name;
        return obj.GetComponent<T>();
    }
}
