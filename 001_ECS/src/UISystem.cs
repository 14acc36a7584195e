using System.Collections.Generic;

/// <summary>
/// Lazily created process-wide singleton; the getter does no locking, so it assumes single-threaded
/// (main thread) access.
/// </summary>
public class UISystem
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
}
