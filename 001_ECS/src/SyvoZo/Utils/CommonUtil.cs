using System.Text.RegularExpressions;

namespace SyvoZo
{
    public static class CommonUtil
    {
        /// <summary>
        /// A mainland mobile number: 11 digits starting with 1 and then 3 to 9.
        /// </summary>
        public static bool IsMobilePhone(string phone)
        {
            return !string.IsNullOrEmpty(phone) && Regex.IsMatch(phone, @"^1[3-9]\d{9}$");
        }
    }
}
