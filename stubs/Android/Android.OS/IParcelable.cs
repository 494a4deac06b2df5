// Stand-in for Android (Android.OS.IParcelable), written for this app from its callers: what an intent carries as an
// object extra (a URI here).
namespace Android.OS
{
    public interface IParcelable
    {
    }
}
