/*
 * Generic value entry whose key follows the asset name. Set stores a value and can save it at
 * once, and Reset restores _Default and saves it.
 */
using UnityEngine;

/// <summary>
/// 泛型值Prefs
/// </summary>
public abstract class PrefsSO<T> : PrefsSO, ISPrefs<T>, ISPrefs
{
    [NoModify,SerializeField] protected T _Value;
    [SerializeField] protected T _Default;

    public T Value => _Value;
    public T Default => _Default;

    private void OnValidate()
    {
        // OnValidate runs in the editor, so renaming the asset also renames its key.
        _Key = name;
    }

    public virtual void Set(T value, bool isAutoSave = false)
    {
        _Value = value;
        if (isAutoSave)
        {
            Save();
        }
    }

    public override void Reset()
    {
        _Key = name;
        Set(_Default, true);
    }
}
