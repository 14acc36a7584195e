/*
 * Shorthands that switch a GameObject on or off through SetActive.
 */
using UnityEngine;

namespace SyvoZo
{
    public static class GameObjectExtends
    {
        public static void Show(this GameObject self)
        {
            self.SetActive(true);
        }

        public static void Hide(this GameObject self)
        {
            self.SetActive(false);
        }
    }
}
