using System;
using System.Collections.Generic;

namespace AppSoatVe.Common.Helpers
{
    public static class Utils
    {
        private static readonly string[] _so = { "không", "một", "hai", "ba", "bốn", "năm", "sáu", "bảy", "tám", "chín" };
        private static readonly string[] _hang = { "", " nghìn", " triệu" };

        /// <summary>
        /// An amount of dong in Vietnamese words, e.g. 150000 → "Một trăm năm mươi nghìn đồng".
        /// The fraction is dropped and a negative amount is read as its size.
        /// </summary>
        public static string So2Chu(decimal number)
        {
            var n = (ulong)Math.Abs(decimal.Truncate(number));
            if (n == 0)
                return "Không đồng";

            // Groups of three digits from the right; every fourth group starts a new "tỷ".
            var groups = new List<int>();
            for (; n > 0; n /= 1000)
                groups.Add((int)(n % 1000));

            var words = new List<string>();
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                if (groups[i] == 0)
                {
                    if (i % 3 == 0 && i > 0 && words.Count > 0)
                        words.Add("tỷ");
                    continue;
                }
                words.Add(DocBaSo(groups[i], words.Count > 0) + _hang[i % 3] + (i % 3 == 0 && i > 0 ? " tỷ" : ""));
            }
            var text = string.Join(" ", words).Replace("  ", " ").Trim() + " đồng";
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Reads 1–999; inside a longer number a group is read with its hundreds ("không trăm").
        /// </summary>
        private static string DocBaSo(int so, bool day)
        {
            int tram = so / 100, chuc = so / 10 % 10, donVi = so % 10;
            var parts = new List<string>();
            if (tram > 0 || day)
                parts.Add(_so[tram] + " trăm");
            if (chuc == 0)
            {
                if (donVi > 0 && parts.Count > 0)
                    parts.Add("linh");
            }
            else
            {
                parts.Add(chuc == 1 ? "mười" : _so[chuc] + " mươi");
            }
            if (donVi > 0)
            {
                if (donVi == 5 && chuc > 0)
                    parts.Add("lăm");
                else if (donVi == 1 && chuc > 1)
                    parts.Add("mốt");
                else
                    parts.Add(_so[donVi]);
            }
            return string.Join(" ", parts);
        }
    }
}
