/*
 * Abstract MonoBehaviour base whose four private button hooks are all empty.
 */
using UnityEngine;
using UnityEngine.UI;
 
public abstract class UI_UIButtonControl :  MonoBehaviour
{
    void UpdataButtonState()
    {

    }

    void OnEnter()
    {

    }
    void OnClick()
    {
        
    }
    void OnExit()
    {

    }

}
