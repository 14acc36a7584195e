// Stand-in for UnityEngine: Shader (a name only; no program is compiled) and ShaderVariantCollection.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        internal Shader() { }

        public int renderQueue => 2000;
        public bool isSupported => true;

        /// <summary>A shader of that name (the same one each time while it lives); shaders are art, so every name is found.</summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out var s) || s == null)
                found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public sealed class ShaderVariantCollection : Object
    {
        public ShaderVariantCollection() { }
        public bool isWarmedUp { get; private set; }
        public void WarmUp() => isWarmedUp = true;
    }
}
