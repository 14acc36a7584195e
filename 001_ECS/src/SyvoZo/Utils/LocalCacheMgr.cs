using System.Collections.Generic;
using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// Textures kept in memory by the address they were loaded from.
    /// </summary>
    public class LocalCacheMgr
    {
        public static readonly LocalCacheMgr Singleton = new LocalCacheMgr();

        private readonly Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();

        public void SetTexture(string url, Texture2D texture)
        {
            mTextures[url] = texture;
        }
    }
}
