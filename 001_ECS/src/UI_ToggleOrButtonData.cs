/*
 * Plain data: visibility, interactability and a type key for one toggle or button.
 */
using UnityEngine;

public class UI_ToggleOrButtonData
{
    public bool isDisplay;
    public bool interactable;
    public string keyType;
}
