using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// A window the UI system pushes above the panels: OnEnter shows it in front, OnExit hides it.
    /// </summary>
    public abstract class AbstractPopWindow : MonoBehaviour, IController
    {
        public virtual void Awake()
        {
        }

        public virtual void OnEnter()
        {
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        public virtual void OnExit()
        {
            gameObject.SetActive(false);
        }

        public IArchitecture GetArchitecture() => UIArch.Interface;
    }
}
