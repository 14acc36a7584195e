/// <summary>
/// Declares read, save, delete and reset for a stored preference; the generic form adds a typed
/// default, value and setter.
/// </summary>
public interface ISPrefs
{
    void Read(bool isCreate = false);
    void Save();
    void Delect();
    void Reset();
}

public interface ISPrefs<T> : ISPrefs
{
    T Default { get; }
    T Value { get; }
    void Set(T value, bool isAutoSave = false);
}
