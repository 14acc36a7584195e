using DG.Tweening;
using SyvoZo;
using UnityEngine;

public class BasePanel : MonoBehaviour
{


    /// <summary>
    /// Registers this panel under its GameObject name, then starts it hidden.
    /// </summary>
    private void Start()
    {
        OnStart();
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
}
