/*
 * Left editor window that, on each open, deactivates every object in windows, then activates the
 * first one and calls InitWindow on its UI_SimulatedMotionMainWindow. Init only sets a one-time
 * flag.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace MainInterfaceUI
{
    public class UI_SimulatedMotion : UI_ModeEditorLeftWindow
    {
        bool isInit;
        public List<GameObject> windows;
        protected override void CloseThisWindow()
        {
            
        }

        protected override void InitThisWindow()
        {
            InitInfor();
        }

        protected override void OpenThisWindow()
        {
            UpdateOpenWindow();
        }

        private void InitInfor()
        {
            if (isInit)
            {
                return;
            }

            isInit = true;
        }
        
        private void UpdateOpenWindow()
        {
            if (windows != null)
            {
                for (int i = 0; i < windows.Count; i++)
                {
                    windows[i].SetActive(false);
                }
                // When windows is not null, it must hold at least one entry, and the first entry
                // must carry UI_SimulatedMotionMainWindow.
                windows[0].SetActive(true);
                windows[0].GetComponent<UI_SimulatedMotionMainWindow>().InitWindow();
            }
        }
    }
}
