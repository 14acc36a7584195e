// Stand-in for UnityEngine: ColorUtility, HTML colour strings (#RGB, #RRGGBB, #RGBA, #RRGGBBAA, or a colour name).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            ["red"] = "#FF0000FF", ["cyan"] = "#00FFFFFF", ["blue"] = "#0000FFFF", ["darkblue"] = "#0000A0FF",
            ["lightblue"] = "#ADD8E6FF", ["purple"] = "#800080FF", ["yellow"] = "#FFFF00FF", ["lime"] = "#00FF00FF",
            ["fuchsia"] = "#FF00FFFF", ["white"] = "#FFFFFFFF", ["silver"] = "#C0C0C0FF", ["grey"] = "#808080FF",
            ["black"] = "#000000FF", ["orange"] = "#FFA500FF", ["brown"] = "#A52A2AFF", ["maroon"] = "#800000FF",
            ["green"] = "#008000FF", ["olive"] = "#808000FF", ["navy"] = "#000080FF", ["teal"] = "#008080FF",
            ["aqua"] = "#00FFFFFF", ["magenta"] = "#FF00FFFF",
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s = htmlString;
            if (s[0] != '#')
            {
                if (!names.TryGetValue(s.ToLowerInvariant(), out s)) return false;
            }
            s = s.Substring(1);
            if (s.Length == 3 || s.Length == 4)
            {
                var wide = new char[s.Length * 2];
                for (int i = 0; i < s.Length; i++) wide[2 * i] = wide[2 * i + 1] = s[i];
                s = new string(wide);
            }
            if (s.Length != 6 && s.Length != 8) return false;
            if (!uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (s.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
