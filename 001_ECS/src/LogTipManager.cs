/*
 * Shows one timed tip in the TextMeshPro label on this object. AddTheNewTip shows the text and
 * points the FixedUpdate delegate at a timer check. Once the close time passes, the check hides
 * the label and points the delegate back to a no-op. Start must run before the first tip arrives.
 */
using System;
using TMPro;
using UnityEngine;

public class LogTipManager : MonoBehaviour
{
    Action _updateTime;
    float _closeTipTime;
    TextMeshProUGUI _text;
    // Start is called before the first frame update
    void Start()
    {
        _text = GetComponent<TextMeshProUGUI>();
        _text.enabled = false;
        _updateTime = Update_Null;
    }

    private void FixedUpdate()
    {
        _updateTime();
    }


    /// <summary>
    /// 添加一个新日志
    /// </summary>
    /// <param name="t_info">日志信息</param>
    /// <param name="t_timer">显示时间</param>
    public void AddTheNewTip(string t_info,float t_timer)
    {
        if (!_text.enabled)
        {
            _text.text = t_info;
            _text.enabled = true;
            _updateTime = UpdateAndCheckTime;
        }
        // A tip that arrives while another is showing leaves the old text in place but moves the
        // close time later.
        _closeTipTime = Time.time + t_timer;
    }

    void UpdateAndCheckTime()
    {
        if (Time.time > _closeTipTime)
        {
            _text.enabled = false;
            _updateTime = Update_Null;
        }
    }

    void Update_Null()
    {

    }
}
