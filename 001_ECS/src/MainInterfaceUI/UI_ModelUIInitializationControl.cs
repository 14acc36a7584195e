/*
 * Collects callbacks through AddStart and runs them in registration order the first time
 * Initialization is called. Null entries are skipped. Later calls do nothing, so callbacks added
 * after the first run never run from here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MainInterfaceUI
{
    public class UI_ModelUIInitializationControl : Singleton<UI_ModelUIInitializationControl>
    {
        List<Action> actions =new List<Action>();
        private bool isInit;

        public void AddStart(Action startAction)
        {
            actions.Add(startAction);
        }

        public void Initialization()
        {
            if (!this.isInit)
            {
                this.isInit = true;
                for (int i = 0; i < actions.Count; i++)
                {
                    this.actions[i]?.Invoke();
                }
            }
        }
    }
}
