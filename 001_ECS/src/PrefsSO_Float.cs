/*
 * Float PlayerPrefs entry: Save writes _Value, and Read loads it with _Default as the fallback.
 */
using UnityEngine;

/// <summary>
/// 单浮点Prefs
/// </summary>

[CreateAssetMenu(fileName = "FloatPrefs", menuName = "SyvoZo/User/Prefs_Float", order = 3)]
public class PrefsSO_Float : PrefsSO<float>
{
    public override void Read(bool isCreate = false)
    {
        if (string.IsNullOrEmpty(_Key)) return;
        // With isCreate, Reset first writes a missing key; otherwise Read just falls back to
        // _Default without writing anything.
        if (!PlayerPrefs.HasKey(_Key) & isCreate)
        {
            Reset();
        }
        // 默认值
        _Value = PlayerPrefs.GetFloat(_Key, _Default);
    }

    public override void Save()
    {
        PlayerPrefs.SetFloat(_Key, _Value);
    }

}
