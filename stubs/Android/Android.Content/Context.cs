// Stand-in for Android (Android.Content.Context), written for this app from its callers.
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
    }
}
