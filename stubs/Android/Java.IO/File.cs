// Stand-in for Android (Java.IO.File), written for this app from its callers: a path on this machine.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            AbsolutePath = Path.GetFullPath(pathname);
        }

        public File(File parent, string child) : this(Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        /// <summary>Makes this folder when its parent exists and it does not; true when it was made.</summary>
        public bool Mkdir()
        {
            if (Directory.Exists(AbsolutePath) || System.IO.File.Exists(AbsolutePath) || !Directory.Exists(Path.GetDirectoryName(AbsolutePath))) return false;
            Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        public override string ToString() => AbsolutePath;
    }
}
