/*
 * Builds an image file path that does not clash with existing files. GetOutputPath puts a relative
 * folder under the user's documents folder, creates it, and uses a timestamped IMG_ name when none
 * is given. GetUniquePath then appends _1, _2 and so on until no file with that name exists.
 */
using System;
using System.IO;

namespace Infra.PhotoCamera.Helpers
{
    public static class MediaFileHelper
    {
        public static string GetUniquePath(string path, string name)
        {
            var ext = Path.GetExtension(name);
            // A name with no extension, such as "photo", is given ".jpg".
            if (ext == string.Empty)
                ext = ".jpg";

            name = Path.GetFileNameWithoutExtension(name);

            var nname = name + ext;
            var i = 1;
            // Example: if photo.jpg and photo_1.jpg exist, the loop tries photo_1.jpg, then stops
            // at photo_2.jpg.
            while (File.Exists(Path.Combine(path, nname)))
                nname = name + "_" + (i++) + ext;

            return Path.Combine(path, nname);
        }

        public static string GetOutputPath(string path, string name)
        {
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), path);
            Directory.CreateDirectory(path);

            if (string.IsNullOrWhiteSpace(name))
            {
                var timestamp = DateTime.Now.ToString("yyyMMdd_HHmmss");
                name = "IMG_" + timestamp + ".jpg";
            }

            return Path.Combine(path, GetUniquePath(path, name));
        }
    }
}
