// Stand-in for UnityEngine.ScriptableObject: a data object; CreateInstance sends Awake and OnEnable as Unity does.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in a.GetTypes())
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            // An unknown name gives null silently here; Unity also logs a warning.
            return null;
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Created(so);
            return so;
        }

        internal static void Created(ScriptableObject so)
        {
            Lifecycle.Send(so, "Awake");
            Lifecycle.Send(so, "OnEnable");
        }
    }
}
