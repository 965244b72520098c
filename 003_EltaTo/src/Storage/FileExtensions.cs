/*
 * Lists the dotless file extensions that count as audio, image or video media, along with the
 * metadata and cover art extensions and the folder container names, and checks whether an
 * extension belongs to a list. Each EX list is the plain list with the matching container name
 * appended, so a container folder is classed with its media kind.
 */
using System;
using System.Linq;

namespace EltaTo.Storage
{
    public static class FileExtensions
    {
        public static string AKEMI_MEDIA_AUDIO = "ama";
        public static string AKEMI_MEDIA_AUDIO_PLAYLIST = "amap";
        public static string AKEMI_MEDIA_IMAGE = "ami";
        public static string AKEMI_MEDIA_VIDEO = "amv";
        public static string AKEMI_MEDIA_COVERART = "art";

        public static string[] AKEMI_MEDIA_AUDIO_EXTENSIONS = { "wav", "mp3", "flac", "wma", "aac" };

        public static string[] AKEMI_MEDIA_IMAGE_EXTENSIONS = { "png", "jpg", "jpeg", "gif", "bmp" };

        public static string[] AKEMI_MEDIA_VIDEO_EXTENSIONS = { "dvd", "iso", "udf", "mp4", "mkv", "divx", "hdmov", "wmv", "mov", "mpeg", "avi" };

        public static string AKEMI_MEDIA_AUDIO_CONTAINER = "afolder";
        public static string AKEMI_MEDIA_IMAGE_CONTAINER = "ifolder";
        public static string AKEMI_MEDIA_VIDEO_CONTAINER = "vfolder";

        public static string[] AKEMI_MEDIA_AUDIO_EXTENSIONSEX = { "wav", "mp3", "flac", "wma", "aac", "afolder" };

        public static string[] AKEMI_MEDIA_IMAGE_EXTENSIONSEX = { "png", "jpg", "jpeg", "gif", "bmp", "ifolder" };

        public static string[] AKEMI_MEDIA_VIDEO_EXTENSIONSEX = { "dvd", "iso", "udf", "mp4", "mkv", "divx", "hdmov", "wmv", "mov", "mpeg", "avi", "vfolder" };

        /// <summary>
        /// Returns false for a null or empty list and for a null, empty or whitespace-only
        /// extension. Otherwise it trims the extension and compares it with each entry, ignoring
        /// case, so " MKV " matches mkv but ".mkv" with its dot does not.
        /// </summary>
        public static bool
        IsExtensionIn(string extension, string[] extensionList)
        {
            if (extensionList == null)
                return (false);

            if (extensionList.Count() <= 0)
                return (false);

            if (extension == null)
                return (false);

            if (extension.Trim() == "")
                return (false);

            extension = extension.Trim();

            foreach (string e in extensionList)
            {
                if (e.Equals(extension, StringComparison.OrdinalIgnoreCase))
                    return (true);
            }
            return (false);
        }
    }
}
