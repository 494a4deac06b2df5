using System;
using System.Collections.Generic;
using System.Linq;

namespace AppSoatVe.Common.Helpers
{
    /// <summary>
    /// Coach type codes. A coach's ToaXe code is the name of its category, e.g. "NgoiMem" or
    /// "NamKhoang4An20" (case matters: "HE" and "He" differ).
    /// </summary>
    public static class ToaXeExtensions
    {
        /// <summary>
        /// Seat-map layouts (NgoiCung … NamKhoang6BD); the *Code names are the same layouts in the
        /// names the sleeper test uses, so each shares its layout's value. The coach models G2 … DVHK,
        /// which size the seat map, are categories of their own. 0 is no category.
        /// </summary>
        public enum CoachCategory
        {
            NgoiCung = 1, ChairHardCode = NgoiCung,
            BR124 = 2, ChairHardBr124Code = BR124,
            BR104 = 3, ChairHardBr104Code = BR104,
            C70 = 4, ChairHardC70Code = C70,
            NCKC = 5, ChairHardNCKCCode = NCKC,
            NgoiMem = 6, ChairSoftCode = NgoiMem,
            NgoiMem56 = 7,
            NgoiMemA2T = 8, ChairSoftA2TCode = NgoiMemA2T,
            NgoiMemA2T80L = 9, ChairSoftA2T80LCode = NgoiMemA2T80L,
            NgoiMemA2T84L = 10, ChairSoftA2T84LCode = NgoiMemA2T84L,
            NgoiMemA2T108 = 11, ChairSoftA2T108Code = NgoiMemA2T108,
            NgoiMemA2THL = 12, ChairSoftA2THLCode = NgoiMemA2THL,
            NgoiMemA2TTL = 13, ChairSoftA2TTLCode = NgoiMemA2TTL,
            NgoiMemA44L = 14, ChairSoftA44LCode = NgoiMemA44L,
            NgoiMemCD = 15, ChairSoftCDCode = NgoiMemCD,
            NamKhoang4 = 16, Bed4Code = NamKhoang4,
            NamKhoang4An20 = 17, Bed20Code = NamKhoang4An20,
            NamKhoang4An22L = 18, Bed22LCode = NamKhoang4An22L,
            NamKhoang4An22LG = 19, Bed22LGCode = NamKhoang4An22LG,
            NamKhoang4An24LV2 = 20, Bed24L2VCode = NamKhoang4An24LV2,
            NamKhoang6 = 21, Bed6Code = NamKhoang6,
            NamKhoang6BD = 22, Bed6BDCode = NamKhoang6BD,

            G2 = 101, HE, He, Hep, G3, HE4, HE6, G2B, G2M, TV, HP4, HP6, HPB6, HPD, G2D, V1K2, V1, V3K1, V3, V3K, VC, DVHK
        }

        private static readonly Dictionary<string, CoachCategory> _codes =
            Enum.GetNames(typeof(CoachCategory)).ToDictionary(x => x, x => (CoachCategory)Enum.Parse(typeof(CoachCategory), x), StringComparer.Ordinal);

        /// <summary>
        /// The category named by a coach type code; an unknown code gives 0, which no case matches.
        /// A null code throws, as the callers expect.
        /// </summary>
        public static CoachCategory GetCoachCategory(this string toaXe)
        {
            CoachCategory category;
            return _codes.TryGetValue(toaXe, out category) ? category : default(CoachCategory);
        }
    }
}
