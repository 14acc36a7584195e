/*
 * Lets a hex string turn itself into a Color through HexConverter.
 */
using UnityEngine;

namespace SyvoZo
{
    public static class StringExtends
    {
        public static Color HexToColor(this string self) => HexConverter.HexToColor(self);
    }
}
