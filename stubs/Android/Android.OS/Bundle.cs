// Stand-in for Android (Android.OS.Bundle), written for this app from its callers.
namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }
}
