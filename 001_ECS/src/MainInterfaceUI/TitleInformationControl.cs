/*
 * Shows or hides the title object, and pushes the current project's name plus a suffix to each
 * ProjectNameControl on this object or its active children.
 */
using UnityEngine;

namespace MainInterfaceUI
{
    public class TitleInformationControl : MonoBehaviour
    {


        public GameObject title;

        public void DisplayTitle(bool isShow)
        {
            title?.SetActive(isShow);
        }

        public void ChangeProjectName()
        {
            // Reads DataSave.projectName, which throws if DataSave.projectIndex is not a valid
            // index.
            string projectName = DataSave.projectName + "管理系统";
            foreach (ProjectNameControl control in this.GetComponentsInChildren<ProjectNameControl>())
            {
                control.ChangeName(projectName);
            }
        }
    }
}
