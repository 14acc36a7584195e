/*
 * True only when an EventSystem exists and reports the pointer over one of its objects; input
 * predicates use it to skip such frames.
 */
using UnityEngine.EventSystems;

public static class InputUtils
{
    public static bool IsTriggerOther => EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
}
