/*
 * Float entry clamped to [_Min, _Max] on both Set and Read. Reset goes through the overridden Set,
 * so a default outside the range is clamped too.
 */
using UnityEngine;


/// <summary>
/// 单浮点范围Prefs
/// </summary>
[CreateAssetMenu(fileName = "FloatRangePrefs", menuName = "SyvoZo/User/Prefs_FloatRange", order = 4)]
public class PrefsSO_FloatRange : PrefsSO_Float
{
    [SerializeField] protected float _Min;
    [SerializeField] protected float _Max = 1;

    public float Min => _Min;
    public float Max => _Max;

    // 检查范围值
    public float CheckRange(float value)
    {
        return value.GetRange(_Min, _Max);
    }
    public override void Set(float value, bool isAutoSave = false)
    {
        base.Set(CheckRange(value), isAutoSave);
    }

    public override void Read(bool isCreate = false)
    {
        base.Read(isCreate);
        // With a range of 0..1, a stored 2 reads as 1, but the stored value stays 2 until Save.
        _Value = CheckRange(_Value);
    }
}
