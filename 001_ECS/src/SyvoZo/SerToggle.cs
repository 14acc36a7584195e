/*
 * Toggle subclass that recolors its TextMeshPro label with the toggle state, using textCheckColor
 * when on and normalColor when off. Start registers the listener only when text is assigned. No
 * color is applied until the value first changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace SyvoZo
{
    /// <summary>
    /// 序列化的switch
    /// </summary>
    public class SerToggle : Toggle
    {
        #region Unity 序列化属性
        /// <summary>
        /// switch控件显示的文本
        /// </summary>
        [SerializeField]
        [Tooltip("checkText")]
        public TextMeshProUGUI text;
        /// <summary>
        /// switch选中的文本颜色
        /// </summary>
        [SerializeField]
        [Tooltip("textCheckColor")]
        Color textCheckColor;
        /// <summary>
        /// switch未选中的文本颜色
        /// </summary>
        [Tooltip("unCheckColor default use current color")]
        public Color normalColor;
        #endregion

        #region switch核心逻辑

        void OnValueChange(bool isOn)
        {
            text.color = isOn ? textCheckColor : normalColor;
        }
        protected override void Start()
        {
            base.Start();

            if (text != null)
            {
                onValueChanged.AddListener(OnValueChange);
            }
        }
        protected override void OnDestroy()
        {
            // Runs whether or not Start added the listener. Removal happens before the base Toggle
            // teardown.
            onValueChanged.RemoveListener(OnValueChange);
            base.OnDestroy();
        }
        #endregion
    }
}
