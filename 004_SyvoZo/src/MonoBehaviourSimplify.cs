using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// Base of the pool members: a subclass does its own clean-up in OnBeforeDestroy, which runs
    /// when the object is destroyed.
    /// </summary>
    public abstract class MonoBehaviourSimplify : MonoBehaviour
    {
        protected abstract void OnBeforeDestroy();

        protected virtual void OnDestroy()
        {
            OnBeforeDestroy();
        }
    }
}
