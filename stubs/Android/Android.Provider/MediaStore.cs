// Stand-in for Android (Android.Provider.MediaStore), written for this app from its callers: the camera app's intent.
namespace Android.Provider
{
    public static class MediaStore
    {
        /// <summary>Takes a photo and saves it where the extra ExtraOutput (a URI) says.</summary>
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}
