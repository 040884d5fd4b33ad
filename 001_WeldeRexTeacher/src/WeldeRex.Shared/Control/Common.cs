/*
 * Input format checks that return false for null instead of throwing.
 */
using System.Text.RegularExpressions;

namespace WeldeRex.Shared.Control
{
    public static partial class Common
    {
        /// <summary>
        /// Requires exactly eleven digits starting with 1: 10000000000 passes, 1000000000 does not.
        /// </summary>
        public static bool CheckMobilephone(string text)
        {
            return text != null && Regex.IsMatch(text, @"^1\d{10}$");
        }

        public static bool CheckPasswordFormat(string text)
        {
            // Requires 6 to 16 printable ASCII characters, with space excluded.
            return text != null && Regex.IsMatch(text, @"^[\x21-\x7E]{6,16}$");
        }
    }
}
