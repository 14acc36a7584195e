using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// Loads assets by name from Resources without instantiating them.
    /// </summary>
    public class ResLoader
    {
        public T LoadSync<T>(string name) where T : Object
        {
            return Resources.Load<T>(name);
        }
    }
}
