using System;
using System.Collections.Generic;

namespace SyvoZo
{
    /// <summary>
    /// One instance per type, keyed by the type given when registering; a second one replaces the
    /// first.
    /// </summary>
    [Serializable]
    public class IOCContainer
    {
        private readonly Dictionary<Type, object> mInstances = new Dictionary<Type, object>();

        public void Register<T>(T instance)
        {
            mInstances[typeof(T)] = instance;
        }

        public T Get<T>() where T : class
        {
            return mInstances.TryGetValue(typeof(T), out var instance) ? instance as T : null;
        }
    }
}
