/*
 * Describes one media file as a storage location plus a path split into relative folder, base name
 * and extension. From those parts it derives the paths of the data file, its metadata and cover
 * art files, and their temporary counterparts. The constructor clones the location and splits the
 * full file name against the location's root. The media kind is then deduced from the extension,
 * both at construction and after deserialization, because only the location and the three path
 * parts are data members. Every derived path is built from BaseFilePath, so sibling files share
 * root, folder and base name and differ only after the dot.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Alvotor.Utilities.Extensions;


namespace EltaTo.Storage
{
    #region MediaLocation
    [DataContract(Name = "MediaLocation", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class MediaLocation
    {
        #region ----- SERIALIZABLE VALUES ------
        [DataMember]
        private StorageLocation _storageLocation;

        [DataMember]
        private string _relativePath = "";

        [DataMember]
        private string _fileName = "";

        [DataMember]
        private string _extension = "";

        /// <summary>
        /// This is not a data member; DeduceKind refills it from Extension.
        /// </summary>
        private MediaKind _kind;

        #endregion

        #region ----- PUBLIC METHODS ------


        public MediaLocation(
            StorageLocation storageLocation,
            string fullyQualifiedFileName)
        {
            Define(storageLocation, fullyQualifiedFileName);
        }

        #endregion

        #region ----- PRIVATE METHODS ------
        /// <summary>
        /// Splits the full name against the root. For a root whose full name is C:\Media\ and the
        /// file C:\Media\Movies\Film.MKV, Extension becomes mkv and the path after the root is
        /// Movies\Film.MKV. Cutting four characters leaves Movies\Film, and the last backslash
        /// splits that into FileName Film and RelativePath Movies/, because the setter turns the
        /// backslash into a slash.
        /// </summary>
        private void
        Define(
            StorageLocation storageLocation,
            string fullyQualifiedFileName)
        {
            if (storageLocation == null)
            {
                throw new ArgumentNullException("storageLocation");
            }

            // The location is cloned, so later changes to the caller's StorageLocation object do
            // not affect this file's paths.
            StorageLocation = storageLocation.DeepClone();
            RelativePath = "";
            FileName = "";
            Extension = "";

            if (string.IsNullOrEmpty(fullyQualifiedFileName))
            {
                throw new ArgumentNullException("fullyQualifiedFileName");
            }

            // This is a plain prefix test on the root's full name, using the default
            // culture-sensitive, case-sensitive comparison.
            if (!fullyQualifiedFileName.StartsWith(
                    StorageLocation.Directory().FullName))
            {
                throw new ArgumentOutOfRangeException("storageLocation", "FullyQualifiedFileName is NOT inside StorageLocation.");
            }

            // Path.GetExtension includes the dot, for example .MKV, and returns an empty string
            // when the name has no extension. Lowercasing stores the extension in lower case
            // whatever the file's own case.
            Extension = Path.GetExtension(fullyQualifiedFileName).ToLower();

            string path = fullyQualifiedFileName
                          .SafeSubstring(StorageLocation.Directory().FullName.Length);

            if (Extension.Length > 0)
            {
                Extension = Extension
                            .SafeSubstring(1);

                // Removes the dot and the extension from the end of the path, using the stripped
                // extension's length plus one. A name without an extension skips this and keeps
                // its whole path.
                path = path.Substring(0,
                          path.Length - Extension.Length - 1);
            }

            // Only a backslash is treated as the folder separator; if there is none, the whole
            // remaining path is the file name and RelativePath stays empty.
            int pos = path.LastIndexOf(@"\");
            if (pos < 0)
            {
                FileName = path;
            }
            else
            {
                FileName = path
                           .SafeSubstring(pos + 1);

                // RelativePath keeps the trailing separator (pos + 1), so BaseFilePath can join it
                // directly to FileName.
                RelativePath = path
                               .SafeSubstring(0, pos + 1);
            }

            // A fresh StreamingContext is passed only to satisfy the signature that the
            // deserialization callback needs.
            DeduceKind(new StreamingContext());

            return;
        }

        // Kind is not serialized, so it is deduced again from the extension after deserializing.
        [OnDeserialized]
        private void
        DeduceKind(StreamingContext context)
        {
            // The three checks are separate ifs rather than else branches, so an extension found
            // in more than one list would get the later kind. If no list matches, Kind keeps its
            // current value.
            if (FileExtensions.IsExtensionIn(Extension, FileExtensions.AKEMI_MEDIA_AUDIO_EXTENSIONSEX))
            {
                Kind = MediaKind.Audio;
            }
            if (FileExtensions.IsExtensionIn(Extension, FileExtensions.AKEMI_MEDIA_IMAGE_EXTENSIONSEX))
            {
                Kind = MediaKind.Image;
            }
            if (FileExtensions.IsExtensionIn(Extension, FileExtensions.AKEMI_MEDIA_VIDEO_EXTENSIONSEX))
            {
                Kind = MediaKind.Video;
            }
        }
        #endregion

        #region ----- PUBLIC CLASS PROPERTIES ------
        public StorageLocation StorageLocation
        {
            get
            {
                return (_storageLocation);
            }
            private set
            {
                _storageLocation = value;
            }
        }

        public string RelativePath
        {
            get
            {
                return (_relativePath);
            }
            private set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _relativePath = "";
                    return;
                }

                // Every backslash becomes a forward slash, and a null or empty value becomes the
                // empty string.
                _relativePath = Regex.Replace(value, @"\\", "/");
            }
        }

        public string FileName
        {
            get
            {
                return (_fileName);
            }
            private set
            {
                _fileName = value;
            }
        }

        public string Extension
        {
            get
            {
                return (_extension);
            }
            private set
            {
                _extension = value;
            }
        }

        public MediaKind Kind
        {
            get
            {
                return (_kind);
            }
            private set
            {
                _kind = value;
            }
        }
        #endregion

        #region ----- PUBLIC CLASS METHODS ------

        public DirectoryInfo
        BaseFileDirectory()
        {
            return (StorageLocation.Directory().GetDirectoryInfo(RelativePath));
        }


        public string
        BaseFilePath()
        {
            // Joins the root directory, relative folder and base name with no separators of its
            // own, relying on the root's trailing separator and RelativePath's trailing slash. The
            // example above gives C:\Media\Movies/Film, without an extension.
            return (StorageLocation.Directory() + RelativePath + FileName);
        }


        public FileInfo
        DataFile()
        {
            return (new FileInfo(BaseFilePath() + "." + Extension));
        }


        public FileInfo
        DataTempFile()
        {
            // Temporary files put a tilde after the dot, so Film.mkv has the temporary file
            // Film.~mkv beside it.
            return (new FileInfo(BaseFilePath() + ".~" + Extension));
        }


        public FileInfo
        MetadataFile()
        {
            // The metadata extension depends on Kind; a file whose extension matched none of the
            // media lists gets null here, so callers must check for null.
            switch (Kind)
            {
                case MediaKind.Audio:
                    return (new FileInfo(BaseFilePath() + "." + FileExtensions.AKEMI_MEDIA_AUDIO));

                case MediaKind.Image:
                    return (new FileInfo(BaseFilePath() + "." + FileExtensions.AKEMI_MEDIA_IMAGE));

                case MediaKind.Video:
                    return (new FileInfo(BaseFilePath() + "." + FileExtensions.AKEMI_MEDIA_VIDEO));

                default:
                    break;
            }
            return (null);
        }


        public FileInfo
        MetadataTempFile()
        {
            switch (Kind)
            {
                case MediaKind.Audio:
                    return (new FileInfo(BaseFilePath() + ".~" + FileExtensions.AKEMI_MEDIA_AUDIO));

                case MediaKind.Image:
                    return (new FileInfo(BaseFilePath() + ".~" + FileExtensions.AKEMI_MEDIA_IMAGE));

                case MediaKind.Video:
                    return (new FileInfo(BaseFilePath() + ".~" + FileExtensions.AKEMI_MEDIA_VIDEO));

                default:
                    break;
            }
            return (null);
        }


        public FileInfo
        ArtFile()
        {
            // Cover art does not depend on Kind, so unlike the metadata files it is returned for
            // any extension.
            return (new FileInfo(BaseFilePath() + "." + FileExtensions.AKEMI_MEDIA_COVERART));
        }


        public FileInfo
        ArtTempFile()
        {
            return (new FileInfo(BaseFilePath() + ".~" + FileExtensions.AKEMI_MEDIA_COVERART));
        }
        #endregion
    }
    #endregion
}
