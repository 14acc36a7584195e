/*
 * Keeps one selection among its children: after a child Toggle_Custom is clicked, every other
 * child that has that component and is on is switched off; the clicked toggle is matched by
 * transform instance ID.
 */
using UnityEngine;

public class ToggleGroup_Custom : MonoBehaviour
{
    public void Call_ToggleClick(Toggle_Custom t_toggle)
    {
        Toggle_Custom t_temp;
        Transform t_child;
        //调用子对象的取消选择状态
        for (int i = 0; i < this.transform.childCount; i++)
        {
            t_child = this.transform.GetChild(i);
            if (t_toggle.transform.GetInstanceID() == t_child.GetInstanceID())
            {
                continue;
            }
            t_temp = t_child.GetComponent<Toggle_Custom>();
            if (t_temp == null)
            {
                continue;
            }
            if (t_temp._isOn)
            {
                t_temp.Call_CancelTheSelectedState();
            }
        }   
    }
}
