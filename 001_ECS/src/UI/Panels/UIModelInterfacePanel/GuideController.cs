/*
 * Steps through a list of guide panels one at a time. Awake shows the first panel. Each
 * OnClickStepAdd hides the current panel and shows the next, and on the last step hides this whole
 * object instead. OnShow calls Show only while the guide is still at its first step.
 */
using System.Collections.Generic;
using SyvoZo;
using UnityEngine;


namespace UI.Panels.UIModelInterfacePanel
{
    public class GuideController : MonoBehaviour
    {
        /// <summary>
        /// Must hold at least one entry, since Awake activates index 0.
        /// </summary>
        [SerializeField] private List<GameObject> mGuideSteps;
        private int mGuideStep = 0;


        private void Awake()
        {
            if (mGuideStep == 0)
            {
                mGuideSteps[mGuideStep].SetActive(true);
            }
        }
        public void OnShow()
        {
            if (mGuideStep == 0)
            {
                // 第一步是引导按钮界面，应该显示，其他步骤不应该按显示
                this.Show();
            }
        }

        public void OnClickStepAdd()
        {
            // On the last step (index Count - 1) the object is hidden and the index stays put:
            // with 3 steps, the third click hides it.
            if (mGuideStep >= mGuideSteps.Count - 1)
            {
                this.gameObject.Hide();
                return;
            }
            mGuideSteps[this.mGuideStep].SetActive(false);
            mGuideStep++;
            mGuideSteps[this.mGuideStep].SetActive(true);
        }
    }
}
