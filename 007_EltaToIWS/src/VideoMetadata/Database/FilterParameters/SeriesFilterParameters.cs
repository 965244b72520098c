/*
 * Holds the criteria for selecting series as a DataContract object. It has a verify level, a title
 * match with any/every word lists, four boolean filters, and an every-word list for descriptions.
 * The four filters cover orphaned entries and missing art, program summary or description. Values
 * are stored as given without trimming, and the string and list members stay null until set.
 */
namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract( Name = "SeriesFilterParameters", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class SeriesFilterParameters
	{
		[DataMember]
		public int VerifyLevel
		{
			get { return _verifyLevel; }
			set { _verifyLevel = value; }
		}

		[DataMember]
		public string MatchTitle
		{
			get { return _matchTitle; }
			set { _matchTitle = value; }
		}

		[DataMember]
		public List<string> MatchTitleAny
		{
			get { return _matchTitleAny; }
			set { _matchTitleAny = value; }
		}

		[DataMember]
		public List<string> MatchTitleEvery
		{
			get { return _matchTitleEvery; }
			set { _matchTitleEvery = value; }
		}

		[DataMember]
		public bool OrphanedOnly
		{
			get { return _orphanedOnly; }
			set { _orphanedOnly = value; }
		}

		/// <summary>
		/// Each of the four flags starts false and is independent, so setting one does not clear
		/// another.
		/// </summary>
		[DataMember]
		public bool ArtMissingOnly
		{
			get { return _artMissingOnly; }
			set { _artMissingOnly = value; }
		}

		[DataMember]
		public bool ProgramMissingSummaryOnly
		{
			get { return _programMissingSummaryOnly; }
			set { _programMissingSummaryOnly = value; }
		}

		[DataMember]
		public bool DescriptionMissingOnly
		{
			get { return _descriptionMissingOnly; }
			set { _descriptionMissingOnly = value; }
		}

		/// <summary>
		/// Descriptions have only an every-word list, with no any-word counterpart like the one for
		/// titles.
		/// </summary>
		[DataMember]
		public List<string> MatchDescriptionEvery
		{
			get { return _matchDescriptionEvery; }
			set { _matchDescriptionEvery = value; }
		}

		// Fields
		private int						_verifyLevel;
		private string					_matchTitle;
		private List<string>			_matchTitleAny;
		private List<string>			_matchTitleEvery;
		private bool					_orphanedOnly;
		private bool					_artMissingOnly;
		private bool					_programMissingSummaryOnly;
		private bool					_descriptionMissingOnly;
		private List<string>			_matchDescriptionEvery;
	}
}
