using System;
using System.Linq;
using EltaTo.Storage;
using System.Runtime.Serialization;

namespace EltaTo.Storage
{
    /// <summary>
    /// Represents a report entry for a storage location.
    /// Implemented as a Data Contract.
    /// </summary>
    [DataContract(Name = "StorageLocationReportEntry", Namespace = "http://www.alvotor.com/draderex/2012")]
	public class StorageLocationReportEntry
	{
        #region Fields
        private System.Guid _guid = System.Guid.NewGuid();
        private LocationKind _kind = LocationKind.Unknown;
        private string _root = "";
        private bool _enabled = true;
        private bool _removable = false;
        private bool _writeAudio = true;
        private bool _writeImage = true;
        private bool _writeVideo = true;
        private string _description = "";
        private ulong _bytesAvailable = 0;
        private bool _online = false;
        private string _lastKnownError = "";
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the global unique id (Guid).
        /// </summary>
        /// <value>The GUID.</value>
        [DataMember()]
        public Guid Guid
		{
			get
			{
				return _guid;
			}
			set
			{
				_guid = value;
			}
		}

        /// <summary>
        /// Gets or sets the type of location.
        /// </summary>
        /// <value>The kind of location.</value>
        [DataMember()]
        public LocationKind Kind
		{
			get
			{
				return _kind;
			}
			set
			{
				_kind = value;
			}
		}

        /// <summary>
        /// Gets or sets the root path.
        /// </summary>
        /// <value>The root.</value>
        [DataMember()]
        public string Root
		{
			get
			{
				return _root;
			}
			set
			{
				if (value != null) {
					_root = value.Trim();
				}
			}
		}

        /// <summary>
        /// Gets or sets a key that determines if Storage Location is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this instance is removable[i.e USB flash drive, etc].
        /// </summary>
        /// <value><c>true</c> if removable; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool Removable
		{
			get
			{
				return _removable;
			}
			set
			{
				_removable = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this storage location accepts Audio files.
        /// </summary>
        /// <value><c>true</c> if Audio is supported; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool WriteAudio
		{
			get
			{
				return _writeAudio;
			}
			set
			{
				_writeAudio = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this storage location accepts Image files.
        /// </summary>
        /// <value><c>true</c> if Image is accepted; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool WriteImage
		{
			get
			{
				return _writeImage;
			}
			set
			{
				_writeImage = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this storage location accepts Video files.
        /// </summary>
        /// <value><c>true</c> if Video is accepted; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool WriteVideo
		{
			get
			{
				return _writeVideo;
			}
			set
			{
				_writeVideo = value;
			}
		}

        /// <summary>
        /// Gets or sets the descriptive text for this storage location.
        /// </summary>
        /// <value>The description.</value>
        [DataMember()]
        public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
			}
		}

        /// <summary>
        /// Gets or sets the amount of bytes available.
        /// </summary>
        /// <value>The bytes available.</value>
        [DataMember()]
        public ulong BytesAvailable
		{
			get
			{
				return _bytesAvailable;
			}
			set
			{
				_bytesAvailable = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this storage location is online.
        /// </summary>
        /// <value><c>true</c> if online; otherwise, <c>false</c>.</value>
        [DataMember()]
        public bool Online
		{
			get
			{
				return _online;
			}
			set
			{
				_online = value;
			}
		}

        /// <summary>
        /// Gets or sets the last known error.
        /// </summary>
        /// <value>The last known error.</value>
        [DataMember()]
        public string LastKnownError
		{
			get
			{
				return _lastKnownError;
			}
			set
			{
				_lastKnownError = value;
			}
		}
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageLocationReportEntry"/> class
        /// from the given <see cref="StorageLocation"/>.
        /// </summary>
        public StorageLocationReportEntry(StorageLocation storageLocation)
		{
            // an end-user should only used supported Storage Locations.
            if (storageLocation == null)
                throw new ArgumentNullException("storageLocation");
            if (storageLocation.IsValid() == false)
                throw new ArgumentException("StorageLocation is NOT valid");

            // defaults are set by variable declaration
            this.Guid = storageLocation.Guid;
            this.Kind = storageLocation.Kind;
            this.Root = storageLocation.GetRoot();
            this.Enabled = storageLocation.Enabled;
            this.Removable = storageLocation.Removable;
            this.WriteAudio = storageLocation.WriteAudio;
            this.WriteImage = storageLocation.WriteImage;
            this.WriteVideo = storageLocation.WriteVideo;
            this.Description = storageLocation.Description;
            this.LastKnownError = storageLocation.LastKnownError;
		}
	}

    /// <summary>
    /// Offers support functions for the WriteStrategy enum type.
    /// </summary>
    public class WriteStrategyHelper
	{
        #region Static Methods
        /// <summary>
        /// Parses the specified string.
        /// </summary>
        /// <param name="strategy">The strategy.</param>
        /// <returns></returns>
        public static WriteStrategy Parse(string strategy)
		{
            return Alvotor.Utilities.Extensions.EnumExtensions.TryParse<WriteStrategy>(strategy, WriteStrategy.MostFreePercent, true);
		}

        /// <summary>
        /// Parses the specified integer value.
        /// </summary>
        /// <param name="strategy">The strategy.</param>
        /// <returns></returns>
        public static WriteStrategy Parse(int strategy)
		{
            if (Enum.IsDefined(typeof(WriteStrategy), strategy))
                return (WriteStrategy)strategy;
            else
                return WriteStrategy.MostFreePercent;			
		}
		
		/// <summary>
		/// Converts the given strategy to an integer value
		/// </summary>
		/// <param name="strategy">The strategy.</param>
		/// <returns></returns>		
		public static int ToInteger(WriteStrategy strategy)
		{
			return (int)strategy;
		}

        /// <summary>
        /// Converts the given strategy to its string-equivalent.
        /// </summary>
        /// <param name="strategy">The strategy.</param>
        /// <returns></returns>		
		public static string ToString(WriteStrategy strategy)
		{
			return Enum.GetName(typeof(WriteStrategy), strategy);
		}
        #endregion
    }
}
