/*
 * Base class for property-row controls. Callers initialize through InitSelect, push values through
 * ChangeValuePublic, and receive changes through callBack. Subclasses store their value in
 * dataString and call OnValueChangePublic, which runs the subclass hook before invoking callBack
 * with that string.
 */
using System;
using TMPro;
using UnityEngine;

namespace MainInterfaceUI
{
    public abstract class UI_RightSelectControl : MonoBehaviour
    {
        public Action<string> callBack;
        public TMP_Text textName;
        public bool isInitialization;

        /// <summary>
        /// Current value as text; what it holds depends on the subclass.
        /// </summary>
        public string dataString;

        public void Start()
        {
        }



        /// <summary>
        /// 初始化数据、
        /// </summary>
        /// <param name="value"></param>
        public void InitSelect(params string[]value)
        {
            InitSelectThis(value);
        }

        /// <summary>
        /// 执行修改数据
        /// </summary>
        public void OnValueChangePublic()
        {
            // The hook runs first, so a subclass can refresh its display before listeners see the
            // value.
            OnValueChange();
            callBack?.Invoke(dataString);
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="value"></param>
        public void ChangeValuePublic(string value)
        {
            ChangeValue(value);
        }


        //初始化系统
        public abstract  void InitSelectThis(params string[] value);
        public abstract void ChangeValue(string value);

        /// <summary>
        /// 当数据发生变化
        /// </summary>
        public abstract void OnValueChange();

        public virtual void ChangeEnable(bool isEnable)
        {
            
        }
    }
}
