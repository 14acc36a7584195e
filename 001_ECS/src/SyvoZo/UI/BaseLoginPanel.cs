/*
 * This abstract login panel holds the username, password, remember-password and login-button
 * references for subclasses. In Awake it wires the button to OnLoginBtnClick. It also gives
 * subclasses helpers to quit the application and to run an action after a delay.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoZo.UI
{
    /// <summary>
    /// Login screen base: the login button runs OnLoginBtnClick.
    /// </summary>
    public abstract class BaseLoginPanel : BasePanel
    {
        [SerializeField] protected TMP_InputField mInputFieldUserName;
        [SerializeField] protected TMP_InputField mInputFieldPassword;
        [SerializeField] protected Toggle Toggle_RemPassWord;
        [SerializeField] protected Button mBtnLogin;

        protected virtual void Awake()
        {
            // The button is optional, and without it no click handler is added.
            if (mBtnLogin != null)
            {
                mBtnLogin.onClick.AddListener(OnLoginBtnClick);
            }
        }

        protected abstract void OnLoginBtnClick();

        public virtual void ExitApplication()
        {
            Application.Quit();
        }

        /// <summary>
        /// Runs the action after the given seconds of game time.
        /// </summary>
        protected void Delay(float seconds, Action action)
        {
            // The coroutine runs on this component, so deactivating or destroying its GameObject
            // stops it before the action runs.
            StartCoroutine(DelayRoutine(seconds, action));
        }

        private IEnumerator DelayRoutine(float seconds, Action action)
        {
            // WaitForSeconds counts scaled time, so a change to Time.timeScale stretches or
            // shrinks the delay.
            yield return new WaitForSeconds(seconds);
            action?.Invoke();
        }
    }
}
