/*
 * Keeps one multicast delegate per event type. Register combines a listener into it, and
 * UnRegister removes one. Send invokes whatever delegate is stored for typeof(T). The handle that
 * Register returns lets a listener remove itself once.
 */
using System;
using System.Collections.Generic;

namespace SyvoZo
{
    public interface IUnRegister
    {
        void UnRegister();
    }

    /// <summary>
    /// Events routed by their type: a sent event reaches the listeners registered for exactly that
    /// type, in the order they registered.
    /// </summary>
    public class TypeEventSystem
    {
        private readonly Dictionary<Type, Delegate> mEvents = new Dictionary<Type, Delegate>();

        public void Send<T>(T e)
        {
            // The lookup uses the static T, so sending an object typed as its derived class misses
            // listeners registered for the base type.
            if (mEvents.TryGetValue(typeof(T), out var listeners))
            {
                (listeners as Action<T>)?.Invoke(e);
            }
        }

        public IUnRegister Register<T>(Action<T> onEvent)
        {
            // A missing key leaves listeners null, and combining null with onEvent gives onEvent
            // alone.
            mEvents.TryGetValue(typeof(T), out var listeners);
            mEvents[typeof(T)] = Delegate.Combine(listeners, onEvent);
            return new TypeEventSystemUnRegister<T> { TypeEventSystem = this, OnEvent = onEvent };
        }

        public void UnRegister<T>(Action<T> onEvent)
        {
            if (mEvents.TryGetValue(typeof(T), out var listeners))
            {
                // Removing the last listener stores null, and Send tolerates that through its
                // null-conditional call.
                mEvents[typeof(T)] = Delegate.Remove(listeners, onEvent);
            }
        }
    }

    public class TypeEventSystemUnRegister<T> : IUnRegister
    {
        public TypeEventSystem TypeEventSystem;
        public Action<T> OnEvent;

        public void UnRegister()
        {
            TypeEventSystem?.UnRegister(OnEvent);
            // These are cleared, so a second UnRegister call does nothing.
            TypeEventSystem = null;
            OnEvent = null;
        }
    }
}
