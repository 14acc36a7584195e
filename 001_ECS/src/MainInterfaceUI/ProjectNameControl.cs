/*
 * Writes the given text into a legacy Text or a TextMeshPro TMP_Text on the same object, into both
 * if both exist, and does nothing if neither does.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class ProjectNameControl : MonoBehaviour
    {
        public void ChangeName(string projectName)
        {
            if (this.GetComponent<Text>() != null)
            {
                this.GetComponent<Text>().text = projectName;
            }

            if (this.GetComponent<TMP_Text>() != null)
            {

                this.GetComponent<TMP_Text>().text = projectName;

            }
        }
    }
}
