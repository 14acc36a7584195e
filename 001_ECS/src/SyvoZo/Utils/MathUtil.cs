using System.Globalization;
using System.Text;
using UnityEngine;

namespace SyvoZo
{
    public static class MathUtil
    {
        private const string CodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        /// <summary>
        /// One shared generator, so quick successive calls don't start from a repeated seed.
        /// </summary>
        private static readonly System.Random mRandom = new System.Random();

        /// <summary>
        /// The prefix followed by length random letters and digits.
        /// </summary>
        public static string GetRandomCode(int length = 8, string prefix = "")
        {
            var code = new StringBuilder(prefix);
            for (int i = 0; i < length; i++)
            {
                // Next(62) is 0..61, always a valid index; a length of 0 or less returns the
                // prefix alone.
                code.Append(CodeChars[mRandom.Next(CodeChars.Length)]);
            }
            return code.ToString();
        }

        public static string GetRandomCodeOnlyNum(int length)
        {
            var code = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                // Each draw is one digit 0..9, so "0472" can come out; leading zeros are kept.
                code.Append(mRandom.Next(10));
            }
            return code.ToString();
        }

        /// <summary>
        /// Reads the form Vector3.ToString gives, "(x, y, z)"; missing parts stay 0.
        /// </summary>
        public static Vector3 Vector3Parse(string str)
        {
            // "(1.5, 2, -3)" splits into "1.5", " 2", " -3"; parts past the third are ignored, and
            // an empty or non-numeric part throws FormatException.
            var parts = str.Trim().TrimStart('(').TrimEnd(')').Split(',');
            var vector = Vector3.zero;
            for (int i = 0; i < parts.Length && i < 3; i++)
            {
                // Invariant culture: the dot is the decimal point whatever the machine's locale.
                vector[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            }
            return vector;
        }
    }
}
