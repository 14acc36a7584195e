/*
 * Extension methods that read or write a named instance field, public or not, searching from the
 * object's own type up through its base types; a name that none of them declares throws.
 */
using System.Reflection;

namespace Tests
{
    /// <summary>A component's serialized private fields, as a prefab or a scene would hold them.</summary>
    static class Fields
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static FieldInfo Find(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                // DeclaredOnly is used because GetField alone skips a base class's private fields.
                var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new System.MissingFieldException(o.GetType().Name, name);
        }

        public static T Get<T>(this object o, string name) => (T)Find(o, name).GetValue(o);

        public static void Set(this object o, string name, object value) => Find(o, name).SetValue(o, value);
    }
}
