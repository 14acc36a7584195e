#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

public class NoModifyAttribute : PropertyAttribute
{ 
}


// 属性显示自定义脚本
#if UNITY_EDITOR
[CustomPropertyDrawer(typeof(NoModifyAttribute))]
public class NoModify_Drawer : PropertyDrawer
{
    public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
    {
        GUI.enabled = false;
        {
            EditorGUI.PropertyField(position, property, new GUIContent(label.text,property.tooltip));
        }
        GUI.enabled = true;
    }
}
#endif
