using System.Collections;
using TMPro;
using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// Toast notifications without buttons: each is logged with its style and, unless the style is
    /// Info_Console, shown in the notification text for a few seconds.
    /// </summary>
    public class NotificatioManager : MonoSingleton<NotificatioManager>
    {
        [SerializeField] private TextMeshProUGUI mText;
        [SerializeField] private float mShowSeconds = 2f;

        private Coroutine mHideCoroutine;

        public void OpenNotification(string str, ShowStyleEnum showStyleEnum)
        {
            Debug.Log($"[{showStyleEnum}] {str}");
            if (showStyleEnum == ShowStyleEnum.Info_Console || mText == null)
            {
                return;
            }
            mText.text = str;
            mText.Show();
            if (mHideCoroutine != null)
            {
                StopCoroutine(mHideCoroutine);
            }
            mHideCoroutine = StartCoroutine(HideLater());
        }

        private IEnumerator HideLater()
        {
            yield return new WaitForSeconds(mShowSeconds);
            mText.Hide();
        }
    }
}
