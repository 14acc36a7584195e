/*
 * Lifecycle contract for UI parts: initialize with an owner of type T, enter, take update calls,
 * exit.
 */
using UnityEngine;

namespace EditorMode
{
    public abstract class UIBase<T> : MonoBehaviour
    {
        public abstract void OnInitializedUI(T t);
        public abstract void OnEnterUI();
        public abstract void OnUpdateUI();
        public abstract void OnLateUpdateUI();
        public abstract void OnFixedUpdateUI();
        public abstract void OnExitUI();
    }
}
