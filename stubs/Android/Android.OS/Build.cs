// Stand-in for Android (Android.OS.Build, BuildVersionCodes), written for this app from its callers: the device runs
// Android 10 (API 29), the version of Debian's framework resources that aapt builds against.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        N = 24,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}
