/*
 * Helpers for server page URLs built from RestService.Server, a random alphanumeric string, and a
 * lowercase hex MD5 digest.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WeldeRex.Shared.Service
{
    public static class CommonConstant
    {
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static string URL_USER_AGREEMENT => RestService.Server + "/page/agreement.html";

        public static string URL_PRIVACY_POLICY => RestService.Server + "/page/privacy.html";

        public static string RandomString(int length)
        {
            // Each character is drawn with RandomNumberGenerator from the 62 in Chars. Length 0
            // gives an empty string, and a negative length throws in Enumerable.Range.
            return new string(Enumerable.Range(0, length).Select(_ => Chars[RandomNumberGenerator.GetInt32(Chars.Length)]).ToArray());
        }
    }

    public static class MD5
    {
        public static string GetMd5String(string text)
        {
            // A null input is hashed as an empty string; the result is 32 lowercase hex
            // characters.
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty))).ToLowerInvariant();
        }
    }
}
