/*
 * Converts MediaAction values to and from text and integers: text goes to the TryParse extension
 * with Unknown as default, and integers are checked with Enum.IsDefined before casting so unnamed
 * numbers become Unknown.
 */
namespace EltaTo.Media.Generic
{
    using System;

    using Alvotor.Utilities.Extensions;

    public static class MediaActionHelper
    {
        #region "MediaAction"

        public static MediaAction Parse(string mediaAction)
        {
            return mediaAction.TryParse(MediaAction.Unknown, true);
        }

        public static MediaAction Parse(int mediaAction)
        {
            if (Enum.IsDefined(typeof (MediaAction), mediaAction)) {
                return (MediaAction) mediaAction;
            }
            return MediaAction.Unknown;
        }

        public static int ToInteger(MediaAction mediaAction)
        {
            return (int) mediaAction;
        }

        /// <summary>
        /// Returns null for a value that names no member.
        /// </summary>
        public static string ToString(MediaAction mediaAction)
        {
            return Enum.GetName(typeof (MediaAction), mediaAction);
        }

        #endregion
    }
}
