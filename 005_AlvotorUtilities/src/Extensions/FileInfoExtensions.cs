/*
 * Helpers on FileInfo that split a name around its extension, build a path with a swapped
 * extension, and re-check existence on disk. A null FileInfo gives null or false rather than an
 * exception, and the slicing goes through SafeSubstring.
 */
using System;
using System.IO;


namespace Alvotor.Utilities.Extensions
{
    public static class FileInfoExtensions
    {
        public static string NameWithoutExtension(this FileInfo source)
        {
            if (source == null)
                return null;

            string name = source.Name;
            string extension = source.Extension;

            // Extension keeps its dot, so for "report.tar.gz" it is ".gz", and cutting those three
            // characters leaves "report.tar".
            if (extension.Length > 0)
                return name.SafeSubstring(0, name.Length - extension.Length);
            else
                return name;
        }


        public static string ExtensionWithoutDot(this FileInfo source)
        {
            if (source == null)
                return null;

            string extension = source.Extension;

            if (extension.Length > 0)
                return extension.SafeSubstring(1, extension.Length);
            else
                return extension;
        }


        public static bool ReallyExists(this FileInfo source)
        {
            if (source == null)
                return false;

            // FileInfo caches its state once read, so Refresh forces a fresh check of the disk.
            source.Refresh();
            return source.Exists;
        }


        public static FileInfo ReplaceExtension(this FileInfo source, string newExtension)
        {
            if (source == null)
                return null;

            string filePath = source.FullName;
            string extension = source.Extension;

            if (!newExtension.StartsWith("."))
                newExtension = "." + newExtension;

            // For "C:\data\a.txt" and "csv" this gives "C:\data\a.csv"; only a new FileInfo is
            // built and nothing on disk is renamed.
            if (extension.Length > 0)
                return new FileInfo(filePath.SafeSubstring(0, filePath.Length - extension.Length) + newExtension);
            else
                return new FileInfo(filePath + newExtension);
        }
    }
}
