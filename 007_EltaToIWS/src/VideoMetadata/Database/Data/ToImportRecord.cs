/*
 * Captures one pending import entry as a DataContract record on BaseRecordCEI. It holds a volume
 * label and title, a medium kind, region ids, picture and rating details, disc and season/episode
 * numbering, several identifier and private-data string pairs, notes, a creator, a priority and an
 * archived flag. Every string property passes through the same setter rule, mapping null or empty
 * to "" and trimming everything else, so string getters return non-null values for objects made
 * with new. Numeric, enum and bool members are stored unchanged with no range checks. ToString
 * labels the entry by VolumeLabel alone.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.VideoMetadata.Database.Data.Base;
	using EltaTo.Media.Generic;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "ToImportRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class ToImportRecord
		: BaseRecordCEI
	{
		// Attributes
		[DataMember]
		public string VolumeLabel
		{
			get { return _volumeLabel; }
			set
			{
				// This rule is shared by every string setter here: "  DISC_A " becomes "DISC_A",
				// and "" or null becomes "".
				if ( string.IsNullOrEmpty( value ) == true )
					_volumeLabel = "";
				else
					_volumeLabel = value.Trim();
			}
		}
		
		[DataMember]
		public string Title
		{
			get { return _title; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_title = "";
				else
					_title = value.Trim();
			}
		}
		
		/// <summary>
		/// Kind is a MediumKind here, distinct from the int Kind on bookmark records; a new record
		/// holds the enum's zero value.
		/// </summary>
		[DataMember]
		public MediumKind								Kind
		{
			get { return _kind; }
			set { _kind = value; }
		}
		
		[DataMember]
		public string RegionIds
		{
			// Region ids are kept as one trimmed string; this class neither splits nor checks its
			// contents.
			get { return _regionIds; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_regionIds = "";
				else
					_regionIds = value.Trim();
			}
		}
		
		[DataMember]
		public DimensionsPresent						Dimensions
		{
			get { return _dimensions; }
			set { _dimensions = value; }
		}
		
		/// <summary>
		/// AspectRatio and Letterboxed are stored separately, so setting one does not change the
		/// other.
		/// </summary>
		[DataMember]
		public AspectRatio								AspectRatio
		{
			get { return _aspectRatio; }
			set { _aspectRatio = value; }
		}
		
		[DataMember]
		public bool										Letterboxed
		{
			get { return _letterboxed; }
			set { _letterboxed = value; }
		}
		
		/// <summary>
		/// Stored as given. A new record also holds 0, so a stored 0 cannot be told apart from an
		/// unset running time.
		/// </summary>
		[DataMember]
		public int										RunningTime
		{
			get { return _runningTime; }
			set { _runningTime = value; }
		}
		
		[DataMember]
		public AudienceRating							AudienceRating
		{
			get { return _audienceRating; }
			set { _audienceRating = value; }
		}
		
		/// <summary>
		/// ReleaseYear is an int with no range check, and 0 is its starting value.
		/// </summary>
		[DataMember]
		public int										ReleaseYear
		{
			get { return _releaseYear; }
			set { _releaseYear = value; }
		}

		[DataMember]
		public string TitleCutName
		{
			get { return _titleCutName; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_titleCutName = "";
				else
					_titleCutName = value.Trim();
			}
		}
		
		/// <summary>
		/// No check relates DiscNumber to DiscCount; both are stored exactly as set.
		/// </summary>
		[DataMember]
		public int DiscNumber
		{
			get { return _discNumber; }
			set { _discNumber = value; }
		}

		[DataMember]
		public string DiscSide
		{
			get { return _discSide; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_discSide = "";
				else
					_discSide = value.Trim();
			}
		}
		
		[DataMember]
		public int DiscCount
		{
			get { return _discCount; }
			set { _discCount = value; }
		}
		
		/// <summary>
		/// Season and episode numbers are floats, so a value such as 1.5 is stored as given. Season
		/// starts at 0, while FirstEpisode and LastEpisode start at 1.
		/// </summary>
		[DataMember]
		public float Season
		{
			get { return _season; }
			set { _season = value; }
		}

		[DataMember]
		public float FirstEpisode
		{
			get { return _firstEpisode; }
			set { _firstEpisode = value; }
		}

		[DataMember]
		public float LastEpisode
		{
			get { return _lastEpisode; }
			set { _lastEpisode = value; }
		}

		/// <summary>
		/// Each identifier property has a matching private-data property. Both go through the
		/// trimming setter, and each is stored on its own.
		/// </summary>
		[DataMember]
		public string FIDv1Identifier
		{
			get { return _fidv1Identifier; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv1Identifier = "";
				else
					_fidv1Identifier = value.Trim();
			}
		}
		
		[DataMember]
		public string FIDv1PrivateData
		{
			get { return _fidv1PrivateData; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv1PrivateData = "";
				else
					_fidv1PrivateData = value.Trim();
			}
		}
		
		[DataMember]
		public string FIDv2Identifier
		{
			get { return _fidv2Identifier; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv2Identifier = "";
				else
					_fidv2Identifier = value.Trim();
			}
		}
		
		[DataMember]
		public string FIDv2PrivateData
		{
			get { return _fidv2PrivateData; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv2PrivateData = "";
				else
					_fidv2PrivateData = value.Trim();
			}
		}
		
		[DataMember]
		public string FIDv3Identifier
		{
			get { return _fidv3Identifier; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv3Identifier = "";
				else
					_fidv3Identifier = value.Trim();
			}
		}
		
		[DataMember]
		public string FIDv3PrivateData
		{
			get { return _fidv3PrivateData; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv3PrivateData = "";
				else
					_fidv3PrivateData = value.Trim();
			}
		}
		
		[DataMember]
		public string FIDv3IsoIdentifier
		{
			get { return _fidv3IsoIdentifier; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv3IsoIdentifier = "";
				else
					_fidv3IsoIdentifier = value.Trim();
			}
		}
		
		[DataMember]
		public string FIDv3IsoPrivateData
		{
			get { return _fidv3IsoPrivateData; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_fidv3IsoPrivateData = "";
				else
					_fidv3IsoPrivateData = value.Trim();
			}
		}
		
		[DataMember]
		public string MSIDIdentifier
		{
			get { return _msidIdentifier; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_msidIdentifier = "";
				else
					_msidIdentifier = value.Trim();
			}
		}
		
		[DataMember]
		public string MSIDPrivateData
		{
			get { return _msidPrivateData; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_msidPrivateData = "";
				else
					_msidPrivateData = value.Trim();
			}
		}
		
		[DataMember]
		public string Notes
		{
			get { return _notes; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_notes = "";
				else
					_notes = value.Trim();
			}
		}
		
		/// <summary>
		/// Trimmed like the other strings; nothing in this class fills it automatically.
		/// </summary>
		[DataMember]
		public string CreatedBy
		{
			get { return _createdBy; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_createdBy = "";
				else
					_createdBy = value.Trim();
			}
		}
		
		/// <summary>
		/// Priority and Archived are plain values that start at 0 and false.
		/// </summary>
		[DataMember]
		public int Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}
		
		[DataMember]
		public bool Archived
		{
			get { return _archived; }
			set { _archived = value; }
		}

		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "ToImport: " );
			// Only VolumeLabel is printed, so an entry with an empty label prints "ToImport: "
			// with nothing after it.
			text.Append( VolumeLabel );

			return ( text.ToString() );
		}

		// Fields
		private string					_volumeLabel = "";
		private string					_title = "";
		private DimensionsPresent		_dimensions;
		private AspectRatio				_aspectRatio;
		private bool					_letterboxed;
		private int						_runningTime;
		private AudienceRating			_audienceRating;
		private int						_releaseYear;
		private string					_regionIds = "";
		private string					_titleCutName = "";
		private int						_discNumber;
		private string					_discSide = "";
		private int						_discCount;
		private float					_season;
		/// <summary>
		/// New records start with episodes 1 to 1 rather than 0 to 0. Deserialization skips field
		/// initializers, so data lacking these members leaves them at 0.
		/// </summary>
		private float					_firstEpisode = 1;
		private float					_lastEpisode = 1;
		private string					_fidv1Identifier = "";
		private string					_fidv1PrivateData = "";
		private string					_fidv2Identifier = "";
		private string					_fidv2PrivateData = "";
		private string					_fidv3Identifier = "";
		private string					_fidv3PrivateData = "";
		private string					_fidv3IsoIdentifier = "";
		private string					_fidv3IsoPrivateData = "";
		private string					_msidIdentifier = "";
		private string					_msidPrivateData = "";
		private string					_notes = "";
		private string					_createdBy = "";
		private MediumKind				_kind;
		private int						_priority;
		private bool					_archived;
	}
}
