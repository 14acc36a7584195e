using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// A MonoBehaviour with one instance: the one in the scene, or a new GameObject named after the
    /// type when there is none. Destroying it clears Instance.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<T>();
                    if (mInstance == null)
                    {
                        mInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return mInstance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (mInstance == this)
            {
                mInstance = null;
            }
        }
    }
}
