// Stand-in for Android (Android.Net.Uri), written for this app from its callers.
using System.Linq;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>scheme:ssp#fragment, the scheme-specific part and fragment encoded.</summary>
        public static Uri FromParts(string scheme, string ssp, string fragment)
            => new Uri(scheme + ":" + System.Uri.EscapeDataString(ssp) + (fragment == null ? "" : "#" + System.Uri.EscapeDataString(fragment)));

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        /// <summary>The decoded last segment of the path, e.g. the file name.</summary>
        public string LastPathSegment => System.Uri.UnescapeDataString(new System.Uri(_text).Segments.Last().TrimEnd('/'));

        public override string ToString() => _text;
    }
}
