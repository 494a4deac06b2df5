// Stand-in for Plugin.Badge: the code names the BadgePosition type only (no member is read or set).
namespace Plugin.Badge.Abstractions
{
    public enum BadgePosition
    {
    }
}
