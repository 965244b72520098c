/*
 * Holds one bookmark as a DataContract-serializable record on top of BaseRecordCEI. It carries two
 * long ids, an integer kind, title, chapter, position and duration numbers, and three text
 * members. Every string setter turns null or empty into "" and trims anything else, so for objects
 * built with new the string getters return a non-null value. ToString labels the bookmark by its
 * Name.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.VideoMetadata.Database.Data.Base;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "BookmarkRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class BookmarkRecord
		: BaseRecordCEI
	{
		// Attributes
		[DataMember]
		public long										MediumId
		{
			get { return _mediumId; }
			set { _mediumId = value; }
		}
		
		[DataMember]
		public long										CutId
		{
			get { return _cutId; }
			set { _cutId = value; }
		}
		
		[DataMember]
		public int										Kind
		{
			get { return _kind; }
			set { _kind = value; }
		}

		[DataMember]
		public int TitleNumber
		{
			get { return _titleNumber; }
			set { _titleNumber = value; }
		}

		[DataMember]
		public int ChapterNumber
		{
			get { return _chapterNumber; }
			set { _chapterNumber = value; }
		}

		[DataMember]
		public int Position
		{
			get { return _position; }
			set { _position = value; }
		}

		[DataMember]
		public int Duration
		{
			get { return _duration; }
			set { _duration = value; }
		}

		[DataMember]
		public string Name
		{
			get { return _name; }
			// Null or empty becomes "", anything else is trimmed: "  Intro " is stored as "Intro",
			// and "   " trims down to "". Description and PrivateData follow the same rule.
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_name = "";
				else
					_name = value.Trim();
			}
		}
		
		[DataMember]
		public string Description
		{
			get { return _description; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_description = "";
				else
					_description = value.Trim();
			}
		}
		
		[DataMember]
		public string PrivateData
		{
			get { return _privateData; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_privateData = "";
				else
					_privateData = value.Trim();
			}
		}
		
		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "Bookmark: " );
			text.Append( Name );

			return ( text.ToString() );
		}

		// Fields
		private long					_mediumId;
		private long					_cutId;
		private int						_kind;
		/// <summary>
		/// Starts at -1 while every other number starts at 0. DataContract deserialization skips
		/// field initializers, so a record read from data that lacks TitleNumber holds 0 instead.
		/// </summary>
		private int						_titleNumber = -1;
		private int						_chapterNumber;
		private int						_position;
		private int						_duration;
		private string					_name = "";
		private string					_description = "";
		private string					_privateData = "";
	}
}
