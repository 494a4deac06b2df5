/*
 * Hashes text, encoded as UTF-8, with MD5 and returns the digest as lower-case hex; null is hashed
 * as empty text.
 */
using System.Security.Cryptography;
using System.Text;

namespace AppSoatVe.Common.Helpers
{
    public static class InitMD5Converter
    {
        /// <summary>
        /// MD5 of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                // Format "x2" zero-pads each of the 16 digest bytes to two digits (byte 10 gives
                // "0a"), so the result is always 32 characters.
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? "")))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
