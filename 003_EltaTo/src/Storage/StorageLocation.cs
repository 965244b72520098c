/*
 * Converts the storage and media enums to and from integers and names with fixed fallbacks, and
 * defines the serializable storage location record. Each helper parses a string through a TryParse
 * extension with a default value, and parses an integer by checking that the value is declared.
 * The fallback is Percent for free space mode and Unknown for location and media kinds.
 * StorageLocation holds a location's identity, kind, root, write switches and last error. It also
 * gives its root as a directory with a trailing separator, which MediaLocation uses to cut and
 * rebuild file paths.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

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
            // Enum.IsDefined accepts only declared values, so an integer outside them returns
            // Percent instead of producing an undeclared enum value.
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
            // The integer is the enum's underlying value, so Parse(ToInteger(m)) returns m for
            // every declared value.
            return ((int)mode);
        }


        public static string
        ToString(
            FreeSpaceMode mode)
        {
            // Enum.GetName returns null when the value is not a declared member.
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

    #region StorageLocation
    /// <summary>
    /// A place where the server stores media: a drive folder, a share or an HTTP root.
    /// </summary>
    [DataContract(Name = "StorageLocation", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class StorageLocation
    {
        [DataMember]
        public Guid Guid { get; set; } = Guid.NewGuid();
        [DataMember]
        public LocationKind Kind { get; set; } = LocationKind.Drive;
        [DataMember]
        public string Root { get; set; } = "";
        [DataMember]
        public bool Enabled { get; set; } = true;
        [DataMember]
        public bool Removable { get; set; }
        [DataMember]
        public bool WriteAudio { get; set; } = true;
        [DataMember]
        public bool WriteImage { get; set; } = true;
        [DataMember]
        public bool WriteVideo { get; set; } = true;
        [DataMember]
        public string Description { get; set; } = "";
        [DataMember]
        public string LastKnownError { get; set; } = "";

        public string GetRoot()
        {
            return Root;
        }

        /// <summary>
        /// A location is valid when it has an identity, a known kind and a root.
        /// </summary>
        public bool IsValid()
        {
            // With the defaults above, a new location has a Guid and the Drive kind but an empty
            // Root, so it stays invalid until Root is set.
            return Guid != Guid.Empty && Kind != LocationKind.Unknown && !string.IsNullOrEmpty(Root);
        }

        /// <summary>
        /// The root folder, ending in a directory separator so that relative paths append to it.
        /// </summary>
        public DirectoryInfo Directory()
        {
            string root = Root;
            // Either separator counts as already present, so a root ending in a slash is left
            // alone; on Windows, D:\Media becomes D:\Media\. Root must not be null, because
            // EndsWith is called on it.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith("/"))
                root += Path.DirectorySeparatorChar;
            return new DirectoryInfo(root);
        }

        public StorageLocation DeepClone()
        {
            // MemberwiseClone copies each field. All fields are Guids, enums, booleans or strings,
            // none of which can be changed in place, so the clone is independent of the original.
            return (StorageLocation)MemberwiseClone();
        }
    }
    #endregion
}
