// Stand-in for Android (Android.Util.DisplayMetrics), written for this app from its callers.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        internal DisplayMetrics(int widthPixels, int heightPixels, float density)
        {
            WidthPixels = widthPixels;
            HeightPixels = heightPixels;
            Density = density;
        }

        public int HeightPixels { get; }
        public int WidthPixels { get; }
        public float Density { get; }
    }
}
