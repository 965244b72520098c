/*
 * Checks DirectoryInfo existence against the file system and builds file and folder paths beneath
 * a directory. The path builders rely on FullNameIncludingTrailingPathDelimiter so that exactly
 * one separator joins the directory and the relative name. A null directory yields false, an empty
 * string or null.
 */
#region Imports and Namespaces

using System.IO;

#endregion

namespace Alvotor.Utilities.Extensions
{
    public static class DirectoryInfoExtensions
    {
        public static bool ReallyExists(this DirectoryInfo source)
        {
            if (source is null)
            {
                return false;
            }

            // DirectoryInfo caches Exists, so Refresh makes it reflect the disk at the moment of
            // this call.
            source.Refresh();

            return source.Exists;
        }

        public static string FullNameIncludingTrailingPathDelimiter(this DirectoryInfo source)
        {
            if (source is null)
            {
                return "";
            }

            if (source.FullName.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return source.FullName;
            }

            return source.FullName + Path.DirectorySeparatorChar;
        }

        public static FileInfo GetFileInfo(this DirectoryInfo source, string filename)
        {
            if (source is null)
            {
                return null;
            }

            string path = source.FullNameIncludingTrailingPathDelimiter();

            // Whitespace and leading separators are removed so the name stays relative to source,
            // so \logs\a.txt under C:\data becomes C:\data\logs\a.txt. Only
            // Path.DirectorySeparatorChar is stripped, and a null name throws on Trim.
            filename = filename.Trim();
            while (filename.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                filename = filename.Substring(1);
            }

            return new FileInfo(path + filename);
        }

        public static DirectoryInfo GetDirectoryInfo(this DirectoryInfo source, string folder)
        {
            if (source is null)
            {
                return null;
            }

            string path = source.FullNameIncludingTrailingPathDelimiter();

            folder = folder.Trim();
            while (folder.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder = folder.Substring(1);
            }

            return new DirectoryInfo(path + folder);
        }
    }
}
