namespace Infra.Files.Types
{
    /// <summary>
    /// A file or folder of the store.
    /// </summary>
    public class ResourceInfo
    {
        public string FileId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A public link to a shared file.
    /// </summary>
    public class PublicShare
    {
        public string Url { get; set; }
    }

    public class Status
    {
        public bool Installed { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Yes/no option of a share; None leaves the store's default.
    /// </summary>
    public enum OcsBoolParam
    {
        None, True, False
    }
}
