/*
 * Carries the criteria for selecting programs as a DataContract object. It holds a verify level;
 * series, participant and genre ids; a single title match plus any/every title word lists;
 * orphaned and bonus flags; season and episode start/stop bounds; and any/every lists named PSR.
 * Unlike the record classes, the setters store values exactly as given with no trimming. The
 * string and list members start as null rather than empty, so code reading these parameters must
 * handle null.
 */
namespace EltaTo.IWS.VideoMetadata.Database.FilterParameters
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract( Name = "ProgramFilterParameters", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class ProgramFilterParameters
	{
		[DataMember]
		public int VerifyLevel
		{
			get { return _verifyLevel; }
			set { _verifyLevel = value; }
		}

		[DataMember]
		public long SeriesId
		{
			get { return _seriesId; }
			set { _seriesId = value; }
		}

		[DataMember]
		public string MatchTitle
		{
			get { return _matchTitle; }
			set { _matchTitle = value; }
		}

		/// <summary>
		/// The Any and Every lists differ only by name here, because the class itself applies no
		/// matching. A list may be null, empty or hold duplicates, exactly as set.
		/// </summary>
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

		[DataMember]
		public bool BonusOnly
		{
			get { return _bonusOnly; }
			set { _bonusOnly = value; }
		}

		/// <summary>
		/// The season and episode bounds are floats that all start at 0; nothing checks that a
		/// start lies below its stop.
		/// </summary>
		[DataMember]
		public float SeasonStart
		{
			get { return _seasonStart; }
			set { _seasonStart = value; }
		}

		[DataMember]
		public float SeasonStop
		{
			get { return _seasonStop; }
			set { _seasonStop = value; }
		}

		[DataMember]
		public float EpisodeStart
		{
			get { return _episodeStart; }
			set { _episodeStart = value; }
		}

		[DataMember]
		public float EpisodeStop
		{
			get { return _episodeStop; }
			set { _episodeStop = value; }
		}

		[DataMember]
		public List<string> MatchPSRAny
		{
			get { return _matchPSRAny; }
			set { _matchPSRAny = value; }
		}

		[DataMember]
		public List<string> MatchPSREvery
		{
			get { return _matchPSREvery; }
			set { _matchPSREvery = value; }
		}

		[DataMember]
		public long ParticipantId
		{
			get { return _participantId; }
			set { _participantId = value; }
		}

		[DataMember]
		public long GenreId
		{
			get { return _genreId; }
			set { _genreId = value; }
		}

		// Fields
		private int						_verifyLevel;
		private long					_seriesId;
		private string					_matchTitle;
		private List<string>			_matchTitleAny;
		private List<string>			_matchTitleEvery;
		private bool					_orphanedOnly;
		private bool					_bonusOnly;
		private float					_seasonStart;
		private float					_seasonStop;
		private float					_episodeStart;
		private float					_episodeStop;
		private List<string>			_matchPSRAny;
		private List<string>			_matchPSREvery;
		private long					_participantId;
		private long					_genreId;
	}
}
