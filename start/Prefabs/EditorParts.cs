// The editor panel's parts, as the build holds them: the model library, the property area, the goods specs.
// Build(panel) puts them under the editor panel prefab; Add() keeps the ones loaded on their own in the asset table.
using UnityEngine;

namespace Start
{
    static class EditorParts
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
        }

        /// <summary>Puts the parts under the editor panel's prefab and sets the panel's fields that point at them.</summary>
        public static void Build(GameObject panel)
        {
        }
    }
}
