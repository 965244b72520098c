/*
 * Defines the serializable records for cuts, first-level discs and media, each in a plain form and
 * an extended EX form that adds derived fields or child collections. String properties normalise
 * input on set: null or empty becomes "" and other text is trimmed, and ReleaseDate replaces null
 * with a zero-valued date. The EX collection properties hand back an empty list or dictionary
 * whenever the field is null. Conversion runs through constructors: CutRecord and CutEXRecord copy
 * each other's shared fields, and MediumRecord and MediumEXRecord are filled from a
 * ToImportRecord, with the EX form also turning its identifier fields into MediumIDRecord entries.
 * Both disc-matching EX types copy their stored ids into BaseIDRecord objects and pass them to
 * BaseIDRecord's static matching methods.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Text;
using EltaTo.IWS.VideoMetadata.Database.Data.Base;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;

namespace EltaTo.IWS.VideoMetadata.Database.Data
{
    /**
     * The CutRecord holds the fields of a cut, including the program Id.
     */
    [DataContract(Name = "CutRecord", Namespace = "http://www.mediacatalog.example/draderex/2012")]
    public class CutRecord : BaseRecordCEVI
    {
        /// <summary>
        /// Set to the local clock time when the record is constructed; the copy constructor below
        /// overwrites it with the source's value.
        /// </summary>
        private DateTime _somethingChangedOn = DateTime.Now;
        [DataMember]
        public DateTime SomethingChangedOn
        {
            get { return _somethingChangedOn; }
            set { _somethingChangedOn = value; }
        }

        /// <summary>
        /// Starts as ReleaseDate(0, 0, 0) rather than null, and the setter keeps it that way:
        /// assigning null stores a fresh ReleaseDate(0, 0, 0), so readers never get null from this
        /// property.
        /// </summary>
        private ReleaseDate _releaseDate = new ReleaseDate(0, 0, 0);
        [DataMember]
        public ReleaseDate ReleaseDate
        {
            get { return _releaseDate; }
            set
            {
                if (value == null)
                    _releaseDate = new ReleaseDate(0, 0, 0);
                else
                    _releaseDate = value;
            }
        }

        private AspectRatio _aspectRatio;
        [DataMember]
        public AspectRatio AspectRatio
        {
            get { return _aspectRatio; }
            set { _aspectRatio = value; }
        }

        private int _runningTime;
        [DataMember]
        public int RunningTime
        {
            get { return _runningTime; }
            set { _runningTime = value; }
        }

        private AudienceRating _audienceRating;
        [DataMember]
        public AudienceRating AudienceRating
        {
            get { return _audienceRating; }
            set { _audienceRating = value; }
        }

        private bool _threeD;
        [DataMember]
        public bool ThreeD
        {
            get { return _threeD; }
            set { _threeD = value; }
        }

        /// <summary>
        /// Setter rule shared by every normalising string property in this file: null or "" is
        /// stored as "", and anything else is trimmed, so "  Alien " becomes "Alien" and a
        /// whitespace-only "   " also ends up as "" through Trim.
        /// </summary>
        private string _titleSort = "";
        [DataMember]
        public string TitleSort
        {
            get { return _titleSort; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _titleSort = "";
                else
                    _titleSort = value.Trim();
            }
        }

        private string _titleDisplay = "";
        [DataMember]
        public string TitleDisplay
        {
            get { return _titleDisplay; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _titleDisplay = "";
                else
                    _titleDisplay = value.Trim();
            }
        }

        private string _titleCutName = "";
        [DataMember]
        public string TitleCutName
        {
            get { return _titleCutName; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _titleCutName = "";
                else
                    _titleCutName = value.Trim();
            }
        }

        /// <summary>
        /// Any non-empty text is kept after trimming; no format or length check is made on the
        /// value.
        /// </summary>
        private string _coverArtMD5 = "";
        [DataMember]
        public string CoverArtMD5
        {
            get { return _coverArtMD5; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _coverArtMD5 = "";
                else
                    _coverArtMD5 = value.Trim();
            }
        }

        /// <summary>
        /// Plain field with no normalisation; CutEXRecord's ProgramId property reads and writes
        /// this same value through base.
        /// </summary>
        private long _programId;
        [DataMember]
        public long ProgramId
        {
            get { return _programId; }
            set { _programId = value; }
        }

        /// <summary>
        /// Leaves every property at its field initialiser: strings "", ReleaseDate zero-valued,
        /// numbers 0, ThreeD false, and SomethingChangedOn at construction time.
        /// </summary>
        public CutRecord() : base()
        {
        }

        /// <summary>
        /// Copies the base-record fields and every CutRecord field from an extended cut. The extra
        /// CutEXRecord fields (ProgramTitle, SeriesId, SeriesTitle, Season, Episode,
        /// DiscAspectRatio) have no counterpart here and are dropped. Values pass through the
        /// setters again, so strings are re-trimmed and a null ReleaseDate becomes the zero-valued
        /// one.
        /// </summary>
        public CutRecord(CutEXRecord cut)
        {
            // A null source throws ArgumentNullException before any field is assigned.
            if (cut == null)
                throw new ArgumentNullException("cut");

            // Identity and edit-tracking fields belong to BaseRecordCEVI and are assigned one by
            // one; the implicit base() call has already run and left them at their defaults.
            Id = cut.Id;
            Created = cut.Created;
            LastEditedBy = cut.LastEditedBy;
            LastEditedOn = cut.LastEditedOn;
            VerifyLevel = cut.VerifyLevel;

            // Replaces the construction-time value set by the field initialiser with the source's
            // timestamp.
            SomethingChangedOn = cut.SomethingChangedOn;
            ReleaseDate = cut.ReleaseDate;
            AspectRatio = cut.AspectRatio;
            RunningTime = cut.RunningTime;
            AudienceRating = cut.AudienceRating;
            ThreeD = cut.ThreeD;
            TitleSort = cut.TitleSort;
            TitleDisplay = cut.TitleDisplay;
            TitleCutName = cut.TitleCutName;
            CoverArtMD5 = cut.CoverArtMD5;
            // On a CutEXRecord source this reads the hiding property, which forwards to the same
            // backing field, so the value is identical either way.
            ProgramId = cut.ProgramId;
        }

        /// <summary>
        /// Returns "Cut: " followed by TitleDisplay, for example "Cut: Alien"; an empty
        /// TitleDisplay gives just "Cut: ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Cut: ");
            sb.Append(TitleDisplay);

            return sb.ToString();
        }
    }

    /**
    * The CutEX record also contains the 'derived' fields from Program and Series as applicable.
    */
    [DataContract(Name = "CutEXRecord", Namespace = "http://www.mediacatalog.example/draderex/2012")]
    public class CutEXRecord : CutRecord
    {
        /// <summary>
        /// Aspect ratio of the containing disc, kept next to the cut's own AspectRatio; neither
        /// constructor here fills it, so it stays at its default until assigned.
        /// </summary>
        private AspectRatio _discAspectRatio;
        [DataMember]
        public AspectRatio DiscAspectRatio
        {
            get { return _discAspectRatio; }
            set { _discAspectRatio = value; }
        }

        /// <summary>
        /// Hides CutRecord.ProgramId with new but forwards both get and set to it, so the object
        /// reports one program id whether it is viewed as CutRecord or CutEXRecord.
        /// </summary>
        [DataMember]
        public new long ProgramId
        {
            get { return base.ProgramId; }
            set { base.ProgramId = value; }
        }

        /// <summary>
        /// Unlike the CutRecord strings, ProgramTitle and SeriesTitle store whatever is assigned,
        /// including null, with no trimming.
        /// </summary>
        private string _programTitle = "";
        [DataMember]
        public string ProgramTitle
        {
            get { return _programTitle; }
            set { _programTitle = value; }
        }

        /** Derived from Program*/
        private long _seriesId;
        [DataMember]
        public long SeriesId
        {
            get { return _seriesId; }
            set { _seriesId = value; }
        }

        /** Derived from Series*/
        private string _seriesTitle = "";
        [DataMember]
        public string SeriesTitle
        {
            get { return _seriesTitle; }
            set { _seriesTitle = value; }
        }

        /** Derived from Program */
        private float _season;
        [DataMember]
        public float Season
        {
            get { return _season; }
            set { _season = value; }
        }

        /** Derived from Program */
        private float _episode = 1;
        /// <summary>
        /// Episode starts at 1 while Season starts at 0, so a cut built without program data reads
        /// as episode 1 of season 0.
        /// </summary>
        [DataMember]
        public float Episode
        {
            get { return _episode; }
            set { _episode = value; }
        }

        public CutEXRecord() : base()
        {
        }

        /// <summary>
        /// Promotes a plain cut by copying all base and CutRecord fields; ProgramTitle, SeriesId,
        /// SeriesTitle, Season, Episode and DiscAspectRatio keep their defaults ("", 0, "", 0, 1
        /// and the type default) until the caller fills them.
        /// </summary>
        public CutEXRecord(CutRecord cut)
        {
            // A null source throws ArgumentNullException, the same rule as the reverse conversion
            // in CutRecord.
            if (cut == null)
                throw new ArgumentNullException("cut");

            Id = cut.Id;
            Created = cut.Created;
            LastEditedBy = cut.LastEditedBy;
            LastEditedOn = cut.LastEditedOn;
            VerifyLevel = cut.VerifyLevel;

            SomethingChangedOn = cut.SomethingChangedOn;
            ReleaseDate = cut.ReleaseDate;
            AspectRatio = cut.AspectRatio;
            RunningTime = cut.RunningTime;
            AudienceRating = cut.AudienceRating;
            ThreeD = cut.ThreeD;
            TitleSort = cut.TitleSort;
            TitleDisplay = cut.TitleDisplay;
            TitleCutName = cut.TitleCutName;
            CoverArtMD5 = cut.CoverArtMD5;
            // Assigns through the hiding property, which writes the same field CutRecord.ProgramId
            // uses.
            ProgramId = cut.ProgramId;
        }
    }

    /**
     * First Level Disc Record
     */
    [DataContract(Name = "L1DiscRecord", Namespace = "http://www.mediacatalog.example/draderex/2012")]
    public class L1DiscRecord : BaseRecordCEVI
    {
        /// <summary>
        /// Held as text, not as Guid: any non-empty string is accepted after trimming, and no
        /// format check is made.
        /// </summary>
        private string _mediumGuid = "";
        [DataMember]
        public string MediumGuid
        {
            get { return _mediumGuid; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _mediumGuid = "";
                else
                    _mediumGuid = value.Trim();
            }
        }

        private string _programGuid = "";
        [DataMember]
        public string ProgramGuid
        {
            get { return _programGuid; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _programGuid = "";
                else
                    _programGuid = value.Trim();
            }
        }

        /// <summary>
        /// Construction-time local timestamp, as in CutRecord; no constructor of this class copies
        /// it from another record.
        /// </summary>
        private DateTime _somethingChangedOn = DateTime.Now;
        [DataMember]
        public DateTime SomethingChangedOn
        {
            get { return _somethingChangedOn; }
            set { _somethingChangedOn = value; }
        }

        private string _volumeLabel = "";
        [DataMember]
        public string VolumeLabel
        {
            get { return _volumeLabel; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _volumeLabel = "";
                else
                    _volumeLabel = value.Trim();
            }
        }

        private string _title = "";
        [DataMember]
        public string Title
        {
            get { return _title; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _title = "";
                else
                    _title = value.Trim();
            }
        }

        private string _titleDisplay = "";
        [DataMember]
        public string TitleDisplay
        {
            get { return _titleDisplay; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _titleDisplay = "";
                else
                    _titleDisplay = value.Trim();
            }
        }

        private string _coverArtMD5 = "";
        [DataMember]
        public string CoverArtMD5
        {
            get { return _coverArtMD5; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _coverArtMD5 = "";
                else
                    _coverArtMD5 = value.Trim();
            }
        }

        private MediumKind _kind;
        [DataMember]
        public MediumKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        /// <summary>
        /// Kept as a single string rather than a list; the setter only trims the ends, so whatever
        /// separators the caller uses inside are preserved.
        /// </summary>
        private string _regionIds = "";
        [DataMember]
        public string RegionIds
        {
            get { return _regionIds; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _regionIds = "";
                else
                    _regionIds = value.Trim();
            }
        }

        private AspectRatio _aspectRatio;
        [DataMember]
        public AspectRatio AspectRatio
        {
            get { return _aspectRatio; }
            set { _aspectRatio = value; }
        }

        private AudienceRating _audienceRating;
        [DataMember]
        public AudienceRating AudienceRating
        {
            get { return _audienceRating; }
            set { _audienceRating = value; }
        }

        /// <summary>
        /// Same rule as CutRecord.ReleaseDate: null is replaced by a fresh ReleaseDate(0, 0, 0).
        /// </summary>
        private ReleaseDate _releaseDate = new ReleaseDate(0, 0, 0);
        [DataMember]
        public ReleaseDate ReleaseDate
        {
            get { return _releaseDate; }
            set
            {
                if (value == null)
                    _releaseDate = new ReleaseDate(0, 0, 0);
                else
                    _releaseDate = value;
            }
        }

        private int _runningTime;
        [DataMember]
        public int RunningTime
        {
            get { return _runningTime; }
            set { _runningTime = value; }
        }

        /// <summary>
        /// The Suggested* values are free text held alongside resolved ids such as DirectorId;
        /// nothing in this class keeps SuggestedDirector and DirectorId consistent with each other.
        /// </summary>
        private string _suggestedTitle = "";
        [DataMember]
        public string SuggestedTitle
        {
            get { return _suggestedTitle; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _suggestedTitle = "";
                else
                    _suggestedTitle = value.Trim();
            }
        }

        private string _suggestedDirector = "";
        [DataMember]
        public string SuggestedDirector
        {
            get { return _suggestedDirector; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _suggestedDirector = "";
                else
                    _suggestedDirector = value.Trim();
            }
        }

        private long _directorId;
        [DataMember]
        public long DirectorId
        {
            get { return _directorId; }
            set { _directorId = value; }
        }

        /// <summary>
        /// Starts as an empty list, but the setter stores the value as given, including null,
        /// unlike the EX collection properties; AddSuggestedActor works on whatever list the field
        /// holds at the time.
        /// </summary>
        private List<string> _suggestedActors = new List<string>();
        [DataMember]
        public List<string> SuggestedActors
        {
            get { return _suggestedActors; }
            set { _suggestedActors = value; }
        }

        /// <summary>
        /// Ignores null and "" and trims everything else before appending; duplicates are not
        /// checked, and a whitespace-only name is appended as "".
        /// </summary>
        public void AddSuggestedActor(string actor)
        {
            if (!String.IsNullOrEmpty(actor))
                _suggestedActors.Add(actor.Trim());
        }

        private List<string> _suggestedGenres = new List<string>();
        [DataMember]
        public List<string> SuggestedGenres
        {
            get { return _suggestedGenres; }
            set { _suggestedGenres = value; }
        }

        /// <summary>
        /// Same filtering as AddSuggestedActor: null and "" are skipped, other values are trimmed
        /// and appended, duplicates included.
        /// </summary>
        public void AddSuggestedGenre(string genre)
        {
            if (!String.IsNullOrEmpty(genre))
                _suggestedGenres.Add(genre.Trim());
        }

        private string _plotSummary = "";
        [DataMember]
        public string PlotSummary
        {
            get { return _plotSummary; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _plotSummary = "";
                else
                    _plotSummary = value.Trim();
            }
        }

        private string _plotSummarySource = "";
        [DataMember]
        public string PlotSummarySource
        {
            get { return _plotSummarySource; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _plotSummarySource = "";
                else
                    _plotSummarySource = value.Trim();
            }
        }

        /// <summary>
        /// Season defaults to 0 while FirstEpisode and LastEpisode default to 1; no code here
        /// checks that FirstEpisode does not exceed LastEpisode.
        /// </summary>
        private float _season;
        [DataMember]
        public float Season
        {
            get { return _season; }
            set { _season = value; }
        }

        private float _firstEpisode = 1;
        [DataMember]
        public float FirstEpisode
        {
            get { return _firstEpisode; }
            set { _firstEpisode = value; }
        }

        private float _lastEpisode = 1;
        [DataMember]
        public float LastEpisode
        {
            get { return _lastEpisode; }
            set { _lastEpisode = value; }
        }

        private long _seriesId;
        [DataMember]
        public long SeriesId
        {
            get { return _seriesId; }
            set { _seriesId = value; }
        }

        private string _notes = "";
        [DataMember]
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _notes = "";
                else
                    _notes = value.Trim();
            }
        }

        private string _startPosition = "";
        [DataMember]
        public string StartPosition
        {
            get { return _startPosition; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _startPosition = "";
                else
                    _startPosition = value.Trim();
            }
        }

        /// <summary>
        /// Leaves all fields at their initialisers, with both suggestion lists empty and
        /// ReleaseDate zero-valued.
        /// </summary>
        public L1DiscRecord() : base()
        {
        }

        /// <summary>
        /// Returns "L1Disc: " followed by TitleDisplay, or just "L1Disc: " when it is empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("L1Disc: ");
            sb.Append(TitleDisplay);

            return sb.ToString();
        }
    }

    [DataContract(Name = "L1DiscEXRecord", Namespace = "http://www.mediacatalog.example/draderex/2012")]
    public class L1DiscEXRecord : L1DiscRecord
    {

        /// <summary>
        /// No initialiser: the getter creates the list on first read, so MatchScore and MatchAll
        /// can loop over Ids without a null check.
        /// </summary>
        private List<L1DiscIDRecord> _ids;
        [DataMember]
        public List<L1DiscIDRecord> Ids
        {
            get
            {
                if (_ids == null)
                    _ids = new List<L1DiscIDRecord>();

                return _ids;
            }
            // Assigning null installs a fresh empty list instead of storing null; a non-null list
            // is stored by reference, so later changes the caller makes to it show through here.
            set
            {
                if (value == null)
                    _ids = new List<L1DiscIDRecord>();
                else
                    _ids = value;
            }
        }

        private List<GenreRecord> _genres;
        [DataMember]
        public List<GenreRecord> Genres
        {
            get
            {
                if (_genres == null)
                    _genres = new List<GenreRecord>();

                return _genres;
            }
            set
            {
                if (value == null)
                    _genres = new List<GenreRecord>();
                else
                    _genres = value;
            }
        }

        /// <summary>
        /// Director and Series are plain references with no lazy creation, so they can read back
        /// null.
        /// </summary>
        private ParticipantRecord _director;
        [DataMember]
        public ParticipantRecord Director
        {
            get { return _director; }
            set { _director = value; }
        }

        private List<ParticipantRecord> _actors;
        [DataMember]
        public List<ParticipantRecord> Actors
        {
            get
            {
                if (_actors == null)
                    _actors = new List<ParticipantRecord>();

                return _actors;
            }
            set
            {
                if (value == null)
                    _actors = new List<ParticipantRecord>();
                else
                    _actors = value;
            }
        }

        private SeriesRecord _series;
        [DataMember]
        public SeriesRecord Series
        {
            get { return _series; }
            set { _series = value; }
        }

        /**
         * Get the match score of a provided source of ids for this database disc
         * (through (ids.Matchscore(that.ids))
         * 
         * @return -1 if no source id is present in our list.
         * 0 indeterminate, otherwise a positive number.
         */
        public int MatchScore(List<BaseIDRecord> ids)
        {
            // Each stored L1DiscIDRecord is copied into a new BaseIDRecord holding only
            // Identifier, Kind and PrivateData, because a List<L1DiscIDRecord> cannot be passed
            // where List<BaseIDRecord> is expected.
            List<BaseIDRecord> l = new List<BaseIDRecord>();
            foreach (L1DiscIDRecord r in Ids)
                l.Add(new BaseIDRecord()
                {
                    Identifier = r.Identifier,
                    Kind = r.Kind,
                    PrivateData = r.PrivateData,
                });

            // The source ids go first and the database copies second; with no stored ids the
            // matcher receives an empty second list.
            return EltaTo.IWS.VideoMetadata.Database.Data.Base.BaseIDRecord.MatchScore(ids, l);
        }

        /**
         * Test if all the source ids have a match in the database ids.
         * @param ids source ids
         * @return true if all ids have matches in the database, false otherwise
         */
        public bool MatchAll(List<BaseIDRecord> ids)
        {
            // Same flattening as MatchScore, building a fresh list of BaseIDRecord copies on every
            // call.
            List<BaseIDRecord> l = new List<BaseIDRecord>();
            foreach (L1DiscIDRecord r in Ids)
                l.Add(new BaseIDRecord()
                {
                    Identifier = r.Identifier,
                    Kind = r.Kind,
                    PrivateData = r.PrivateData,
                });

            // Argument order matches MatchScore: caller's ids first, this disc's copied ids
            // second.
            return EltaTo.IWS.VideoMetadata.Database.Data.Base.BaseIDRecord.MatchAll(ids, l);
        }
    }

    /**
     * The MediumRecord represents all fields of a Medium object suitable to be send
     * by a WebService interface.
     * It (may) contain all the fields of the Medium object, but not the collections
     * represented by columns Ids[], Cuts[] and Bookmarks[].
     */
    [DataContract(Name = "MediumRecord", Namespace = "http://www.mediacatalog.example/draderex/2012")]
    public class MediumRecord : BaseRecordCEVI
    {
        /// <summary>
        /// Local time at construction; the ToImportRecord constructor does not set it, so an
        /// imported medium carries its creation moment.
        /// </summary>
        private DateTime _somethingChangedOn = DateTime.Now;
        [DataMember]
        public DateTime SomethingChangedOn
        {
            get { return _somethingChangedOn; }
            set { _somethingChangedOn = value; }
        }

        private string _title = "";
        [DataMember]
        public string Title
        {
            get { return _title; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _title = "";
                else
                    _title = value.Trim();
            }
        }

        private string _titleDisplay = "";
        [DataMember]
        public string TitleDisplay
        {
            get { return _titleDisplay; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _titleDisplay = "";
                else
                    _titleDisplay = value.Trim();
            }
        }

        private string _coverArtMD5 = "";
        [DataMember]
        public string CoverArtMD5
        {
            get { return _coverArtMD5; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _coverArtMD5 = "";
                else
                    _coverArtMD5 = value.Trim();
            }
        }

        private MediumKind _kind;
        [DataMember]
        public MediumKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        private string _regionIds = "";
        [DataMember]
        public string RegionIds
        {
            get { return _regionIds; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _regionIds = "";
                else
                    _regionIds = value.Trim();
            }
        }

        /// <summary>
        /// DiscNumber and DiscCount are plain ints with no range check, so a DiscNumber larger than
        /// DiscCount is stored as given.
        /// </summary>
        private int _discNumber;
        [DataMember]
        public int DiscNumber
        {
            get { return _discNumber; }
            set { _discNumber = value; }
        }

        private string _discSide = "";
        [DataMember]
        public string DiscSide
        {
            get { return _discSide; }
            set 
            {
                if (String.IsNullOrEmpty(value))
                    _discSide = "";
                else
                    _discSide = value.Trim();
            }
        }

        private int _discCount;
        [DataMember]
        public int DiscCount
        {
            get { return _discCount; }
            set { _discCount = value; }
        }

        private string _notes = "";
        [DataMember]
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    _notes = "";
                else
                    _notes = value.Trim();
            }
        }

        public MediumRecord() : base()
        {
        }

        /// <summary>
        /// This method copies the applicable fields from ToImportRecord record to this object.
        /// </summary>
        /// <param name="toImport"></param>
        public MediumRecord(ToImportRecord toImport)
        {
            // A null import record returns early and leaves the default-constructed state with
            // empty strings; no exception is thrown, unlike the cut copy constructors.
            if (toImport == null)
                return;

            // Joins the import title and volume label, so "Alien" and "DISC_1" give "Alien
            // (DISC_1)"; a null part contributes nothing to the concatenation, so a missing label
            // yields "Alien ()". The setter then trims the whole string.
            Title = toImport.Title + " (" + toImport.VolumeLabel + ")";
            // Reads back the already-trimmed Title, so both properties hold the same text.
            TitleDisplay = Title;
            Kind = toImport.Kind;
            // The remaining string fields go through their setters, so null becomes "" and other
            // values are trimmed.
            RegionIds = toImport.RegionIds;
            DiscNumber = toImport.DiscNumber;
            DiscSide = toImport.DiscSide;
            DiscCount = toImport.DiscCount;
            Notes = toImport.Notes;
        }

        /// <summary>
        /// Returns "Medium: " followed by TitleDisplay, which after import is the combined "title
        /// (label)" text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Medium: ");
            sb.Append(TitleDisplay);

            return sb.ToString();
        }
    }

    /**
    * The MediumEXRecord represents all fields of a Medium object suitable to be send
    * by a WebService interface.
    * It contains all the fields of the Medium object as well as
    * the eXtra collections (Ids[] , Cuts[] and Bookmarks[]) represented as fields.
    */
    [DataContract(Name = "MediumEXRecord", Namespace = "http://www.mediacatalog.example/draderex/2012")]
    public class MediumEXRecord : MediumRecord
    {
        /// <summary>
        /// Same lazy pattern as L1DiscEXRecord.Ids: created on first read, and null on set becomes
        /// an empty list.
        /// </summary>
        private List<MediumIDRecord> _ids;
        [DataMember]
        public List<MediumIDRecord> Ids
        {
            get 
            {
                if (_ids == null)
                    _ids = new List<MediumIDRecord>();

                return _ids; 
            }
            set 
            {
                if (value == null)
                    _ids = new List<MediumIDRecord>();
                else
                    _ids = value; 
            }
        }

        /// <summary>
        /// Holds extended cuts, so each entry can carry program and series data alongside its own
        /// fields; null on read or set yields an empty list.
        /// </summary>
        private List<CutEXRecord> _cuts;
        /**
         * A List of Cuts belonging to this medium
         */
        [DataMember]
        public List<CutEXRecord> Cuts
        {
            get 
            {
                if (_cuts == null)
                    _cuts = new List<CutEXRecord>();
                
                return _cuts;
            }
            set 
            {
                if (value == null)
                    _cuts = new List<CutEXRecord>();
                else
                    _cuts = value; 
            }
        }
        
        /// <summary>
        /// Each key maps to a list of bookmarks; reading or assigning null yields an empty
        /// dictionary rather than null.
        /// </summary>
        private Dictionary<long, List<BookmarkRecord>> _bookmarks;
        /// <summary>
        /// The Bookmarks for this medium, keyed by id.
        /// </summary>
        [DataMember]
        public Dictionary<long, List<BookmarkRecord>> Bookmarks
        {
            get 
            {
                if (_bookmarks == null)
                    _bookmarks = new Dictionary<long, List<BookmarkRecord>>();

                return _bookmarks; 
            }
            set 
            { 
                if (value == null)
                    _bookmarks = new Dictionary<long, List<BookmarkRecord>>();
                else
                    _bookmarks = value; 
            }
        }

        public MediumEXRecord() : base()
        {
        }

        /// <summary>
        /// Builds a MediumEXRecord from an import record, including its disc ids.
        /// </summary>
        /// <param name="toImport"></param>
        public MediumEXRecord(ToImportRecord toImport) : base(toImport)
        {
            // base(toImport) has already run and returned early on null; this check returns before
            // touching Ids, which stays null until first read.
            if (toImport == null)
                return;

            // Each non-empty identifier adds one MediumIDRecord, in the fixed order FIDv3ISO,
            // FIDv3, FIDv2, FIDv1, MicrosoftID, so Ids ends with zero to five entries. Only the
            // identifier is tested; its PrivateData is copied as given, even when null or empty.
            if (!String.IsNullOrEmpty(toImport.FIDv3IsoIdentifier))
            {
                MediumIDRecord id = new MediumIDRecord
                {
                    Kind = DiscIDKind.FusionIDv3ISO,
                    Identifier = toImport.FIDv3IsoIdentifier,
                    PrivateData = toImport.FIDv3IsoPrivateData
                };
                // Reading Ids creates the list on first use, so Add never meets a null field.
                Ids.Add(id);
            }
            if (!String.IsNullOrEmpty(toImport.FIDv3Identifier))
            {
                MediumIDRecord id = new MediumIDRecord
                {
                    Kind = DiscIDKind.FusionIDv3,
                    Identifier = toImport.FIDv3Identifier,
                    PrivateData = toImport.FIDv3PrivateData
                };
                Ids.Add(id);
            }
            if (!String.IsNullOrEmpty(toImport.FIDv2Identifier))
            {
                MediumIDRecord id = new MediumIDRecord
                {
                    Kind = DiscIDKind.FusionIDv2,
                    Identifier = toImport.FIDv2Identifier,
                    PrivateData = toImport.FIDv2PrivateData
                };
                Ids.Add(id);
            }
            if (!String.IsNullOrEmpty(toImport.FIDv1Identifier))
            {
                MediumIDRecord id = new MediumIDRecord
                {
                    Kind = DiscIDKind.FusionIDv1,
                    Identifier = toImport.FIDv1Identifier,
                    PrivateData = toImport.FIDv1PrivateData,
                };
                Ids.Add(id);
            }
            // The Microsoft identifier is checked last, so when present it is always the final
            // entry in Ids.
            if (!String.IsNullOrEmpty(toImport.MSIDIdentifier))
            {
                MediumIDRecord id = new MediumIDRecord
                {
                    Kind = DiscIDKind.MicrosoftID,
                    Identifier = toImport.MSIDIdentifier,
                    PrivateData = toImport.MSIDPrivateData
                };
                Ids.Add(id);
            }
        }

        /**
         * Get the match score of a provided source of ids for this database disc
         * (through (ids.Matchscore(that.ids))
         * 
         * @return -1 if no source id is present in our list.
         * 0 indeterminate, otherwise a positive number.
         */
        public int MatchScore(List<BaseIDRecord> ids)
        {
            // Same flattening as L1DiscEXRecord.MatchScore, over MediumIDRecord entries; the
            // copies are new objects, so assigning to their properties does not change the stored
            // records.
            List<BaseIDRecord> l = new List<BaseIDRecord>();
            foreach (MediumIDRecord r in Ids)
                l.Add(new BaseIDRecord() 
                { 
                    Identifier = r.Identifier,
                    Kind = r.Kind,
                    PrivateData = r.PrivateData,
                });

            // Source ids first, database copies second; an empty Ids passes an empty list to the
            // matcher.
            return EltaTo.IWS.VideoMetadata.Database.Data.Base.BaseIDRecord.MatchScore(ids, l);
        }

        /**
         * Test if all the source ids have a match in the database ids.
         * @param ids source ids
         * @return true if all ids have matches in the database, false otherwise
         */
        public bool MatchAll(List<BaseIDRecord> ids)
        {
            // Rebuilds the BaseIDRecord copies on each call, as MatchScore does, rather than
            // caching them.
            List<BaseIDRecord> l = new List<BaseIDRecord>();
            foreach (MediumIDRecord r in Ids)
                l.Add(new BaseIDRecord()
                {
                    Identifier = r.Identifier,
                    Kind = r.Kind,
                    PrivateData = r.PrivateData,
                });

            // Delegates the all-match test to BaseIDRecord.MatchAll with the caller's ids first
            // and this medium's copies second.
            return EltaTo.IWS.VideoMetadata.Database.Data.Base.BaseIDRecord.MatchAll(ids, l);
        }
    }
}
