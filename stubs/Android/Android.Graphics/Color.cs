// Stand-in for Android (Android.Graphics.Color), written for this app from its callers.
namespace Android.Graphics
{
    public struct Color
    {
        private Color(int argb)
        {
            Argb = argb;
        }

        internal int Argb { get; }

        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xff000000) | (red & 0xff) << 16 | (green & 0xff) << 8 | (blue & 0xff));
    }
}
