// Stand-in for the engine's prefabs (not a Unity API): a screen's widgets as its prefab would hold them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Gives each unset serialized field of <paramref name="screen"/> what Unity's serializer leaves there: a blank
        /// child for a GameObject or a widget (a component other than Transform), a new UnityEvent for an event.
        /// </summary>
        public static void FillWidgets(Component screen)
        {
            for (var type = screen.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(screen) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField)))) continue;
                    var fieldType = field.FieldType;
                    if (typeof(UnityEventBase).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                    {
                        field.SetValue(screen, Activator.CreateInstance(fieldType));
                        continue;
                    }
                    bool widget = typeof(Component).IsAssignableFrom(fieldType) && !typeof(Transform).IsAssignableFrom(fieldType);
                    if (fieldType != typeof(GameObject) && !widget) continue;
                    var child = new GameObject(field.Name);
                    child.transform.SetParent(screen.transform, false);
                    field.SetValue(screen, widget ? child.AddComponent(Concrete(fieldType)) : child);
                }
            }
        }

        // an abstract widget type (TMP_Text) gets the first concrete one of its library
        static Type Concrete(Type type) => !type.IsAbstract ? type : type.Assembly.GetTypes().First(t => !t.IsAbstract && type.IsAssignableFrom(t));
    }
}
