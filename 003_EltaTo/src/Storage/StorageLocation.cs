using System;

using Alvotor.Utilities;
using Alvotor.Utilities.Extensions;


namespace EltaTo.Storage
{
    #region FreeSpaceModeHelper
    public class FreeSpaceModeHelper
    {
        public static FreeSpaceMode
        Parse(
            string mode)
        {
            return (mode.TryParse<FreeSpaceMode>(FreeSpaceMode.Percent, true));
        }


        public static FreeSpaceMode
        Parse(
            int mode)
        {
            if (Enum.IsDefined(typeof(FreeSpaceMode), mode))
            {
                return ((FreeSpaceMode)mode);
            }
            return (FreeSpaceMode.Percent);
        }


        public static int
        ToInteger(
            FreeSpaceMode mode)
        {
            return ((int)mode);
        }


        public static string
        ToString(
            FreeSpaceMode mode)
        {
            return (Enum.GetName(typeof(FreeSpaceMode), mode));
        }
    }
    #endregion

    #region LocationKindHelper
    public class LocationKindHelper
    {
        public static LocationKind
        Parse(
            string kind)
        {
            return (kind.TryParse<LocationKind>(LocationKind.Unknown, true));
        }


        public static LocationKind
        Parse(
            int kind)
        {
            if (Enum.IsDefined(typeof(LocationKind), kind))
            {
                return ((LocationKind)kind);
            }
            return (LocationKind.Unknown);
        }


        public static int
        ToInteger(
            LocationKind kind)
        {
            return ((int)kind);
        }


        public static string
        ToString(
            LocationKind kind)
        {
            return (Enum.GetName(typeof(LocationKind), kind));
        }
    }
    #endregion

    #region MediaKindHelper
    public class MediaKindHelper
    {
        public static MediaKind
        Parse(
            string kind)
        {
            return (kind.TryParse<MediaKind>(MediaKind.Unknown, true));
        }


        public static MediaKind
        Parse(
            int kind)
        {
            if (Enum.IsDefined(typeof(MediaKind), kind))
            {
                return ((MediaKind)kind);
            }
            return (MediaKind.Unknown);
        }


        public static int
        ToInteger(
            MediaKind kind)
        {
            return ((int)kind);
        }


        public static string
        ToString(
            MediaKind kind)
        {
            return (Enum.GetName(typeof(MediaKind), kind));
        }
    }
    #endregion
}
