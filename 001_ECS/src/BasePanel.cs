using DG.Tweening;
using SyvoZo;
using UnityEngine;

public class BasePanel : MonoBehaviour
{


    /// <summary>
    /// Registers this panel under its GameObject name, then starts it hidden; a panel the panel
    /// stack pushed is registered and shown by the stack instead.
    /// </summary>
    private void Start()
    {
        if (!UISystem.Instance.PanelStack.Contains(this))
        {
            OnStart();
        }
    }

    protected virtual void OnStart()
    {
        UISystem.Instance.SetPanel(name, this);
        ClosePanel();
    }

    public virtual void OnEnterPanel()
    {
        this.Show();
    }

    public virtual void ClosePanel()
    {
        this.Hide();
    }

    public virtual void OnEnter()
    {
        OnEnterPanel();
    }

    public virtual void OnExit()
    {
        ClosePanel();
    }

    public virtual void OnPause()
    {
    }

    public virtual void OnResume()
    {
    }

    /// <summary>
    /// Pops this panel off the panel stack, with the panels above it.
    /// </summary>
    public void Pop()
    {
        while (UISystem.Instance.PanelStack.Contains(this))
        {
            UISystem.Instance.PopTopPanel();
        }
    }
}
