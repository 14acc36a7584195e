// The project and scene manager's prefabs, as the build holds them: the panels, their cells and windows.
using UnityEngine;

namespace Start
{
    static class ProjectPrefabs
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
        }
    }
}
