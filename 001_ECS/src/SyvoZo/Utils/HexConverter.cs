using System.Globalization;
using UnityEngine;

namespace SyvoZo
{
    public static class HexConverter
    {
        /// <summary>
        /// "#RRGGBB" or "#RRGGBBAA", the '#' optional; alpha is 1 when not given.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            byte Part(int i) => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            return new Color32(Part(0), Part(1), Part(2), hex.Length >= 8 ? Part(3) : (byte)255);
        }
    }
}
