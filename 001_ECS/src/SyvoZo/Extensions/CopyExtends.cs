using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyvoZo
{
    /// <summary>
    /// Copies that callers may change without touching the original: lists and dictionaries get new
    /// containers holding the same items, arrays a new array, other objects a deep copy.
    /// </summary>
    public static class CopyExtends
    {
        public static List<T> Copy<T>(this List<T> self) => new List<T>(self);

        public static Dictionary<TKey, TValue> Copy<TKey, TValue>(this Dictionary<TKey, TValue> self) =>
            new Dictionary<TKey, TValue>(self);

        public static T[,] Copy<T>(this T[,] self) => (T[,])self.Clone();

        public static T Copy<T>(this T self)
        {
            if (self == null || typeof(T).IsValueType)
            {
                return self;
            }
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(self));
        }
    }
}
