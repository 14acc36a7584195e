// The login panel's prefab, as the build holds it: its pop-ups, fields and buttons.
using UnityEngine;

namespace Start
{
    static class LoginPrefabs
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            EngineHost.FillWidgets(EngineHost.Prefab("LoginPanel").AddComponent<LoginPanel>());
        }
    }
}
