// Stand-in for Prism (Prism.Logging): the app only imports this namespace.
namespace Prism.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }
}
