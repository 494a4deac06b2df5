using System.Text.RegularExpressions;

namespace AppSoatVe.Common.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// A Vietnamese phone number: 0 or +84 followed by 9 or 10 digits; spaces, dots and dashes
        /// between digits are allowed.
        /// </summary>
        public static bool IsPhoneNumber(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;
            return Regex.IsMatch(Regex.Replace(text.Trim(), @"[\s.\-]", ""), @"^(\+84|0)\d{9,10}$");
        }
    }
}
