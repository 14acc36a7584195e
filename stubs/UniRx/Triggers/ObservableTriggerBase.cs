// Stand-in for UniRx.Triggers: the base of the hidden trigger components; their streams complete when the object is destroyed.
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        protected virtual void OnDestroy() => RaiseOnCompletedOnDestroy();

        protected abstract void RaiseOnCompletedOnDestroy();
    }
}
