/*
 * Abstract ScriptableObject for one PlayerPrefs entry under _Key. Subclasses supply Reset, Read
 * and Save, and Delect removes the key when it is present.
 */
using UnityEngine;

public abstract class PrefsSO : ScriptableObject,ISPrefs
{
    [NoModify,SerializeField] protected string _Key;

    public string Key => _Key;

    public abstract void Reset();

    public abstract void Read(bool isCreate = false);

    public abstract void Save();

    public virtual void Delect()
    {
        if (!PlayerPrefs.HasKey(_Key)) return;
        PlayerPrefs.DeleteKey(_Key);
    }
}
