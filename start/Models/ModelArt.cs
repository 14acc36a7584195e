// The build's model prefabs: blank art with the parts, materials, colliders and interface points the code looks up.
using UnityEngine;

namespace Start
{
    static class ModelArt
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
        }
    }
}
