/*
 * Extension methods on Dictionary that add, read and remove entries without throwing on a present
 * or missing key. Each method reports through its bool result whether the key was found or
 * written.
 */
using System.Collections.Generic;

public static class DicExtends
{
    /// <summary>
    /// Adds the key when it is absent and returns true. When the key is present, the value is
    /// overwritten only if isCover is true. Example: present key with isCover false leaves the
    /// dictionary unchanged and returns false.
    /// </summary>
    public static bool Set<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key, TValue value, bool isCover = false)
    {
        if (self.ContainsKey(key))
        {
            if (isCover) self[key] = value;
            return isCover;
        }
        else
        {
            self.Add(key, value);
            return true;
        }
    }
    /// <summary>
    /// 返回值 如果没找到key值 则返回 TValue类型的 null 或者 0.
    /// </summary>
    public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key)
    {
        self.TryGetValue(key, out TValue value);
        return value;
    }

    /// <summary>
    /// 如果找到key值 给value赋值 返回 true 否则 给value 赋值null 或者 0 返回 false
    /// </summary>
    public static bool Get<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key, out TValue value)
    {
        return self.TryGetValue(key, out value);
    }
    /// <summary>
    /// 移除元素
    /// </summary>
    public static bool Cut<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key)
    {
        if (!self.ContainsKey(key)) return false;
        self.Remove(key);
        return true;
    }
    public static bool Cut<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key, out TValue value)
    {
        // Assigned before the check so that the out value is set on the missing-key path too.
        value = default;
        if (!self.ContainsKey(key)) return false;
        value = self[key];
        self.Remove(key);
        return true;
    }
}
