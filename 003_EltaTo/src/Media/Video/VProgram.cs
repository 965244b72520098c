using System.Linq;
using System.Threading;
using Alvotor.Utilities.Cloning;

// Use this namespace for object serialization
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.Media.Extensions;
using EltaTo.Media.Generic;
using EltaTo.Media.Video.Bookmarks;
using EltaTo.Storage;

namespace EltaTo.Media.Video
{
    /// <summary>
    /// Defines a video program, also known as a fragment, that is a continuous region in a MediaItem
    /// that is deemed relevant in a given context.
    /// </summary>
    /// \ingroup grpVideoItems
    [DataContract(Name = "VProgram", Namespace = "http://www.vendor.example/draderex/2012")]
    public class VProgram : MediaItemWithArt, IDeepCloneable<VProgram>
    {
        #region private variables
        private bool _allowRefresh = true;
        private bool _allowDelete = true;
        private long _vdbID;                                             // Unique ID assigned by a remote database
        private string _titleSort = "";
        private string _titleDisplay = "";
        private string _titleCutName = "";
        private AspectRatio _discAspectRatio;
        private AspectRatio _videoAspectRatio;
        private AudienceRating _audienceRating;
        private AudienceRating _audienceRatingUser;
        private ReleaseDate _releaseDate = new ReleaseDate(0, 0, 0);    // Actual release date of the video
        private int _runningTime;                                       // in seconds, zero if unknown.
        private double _season;                                         // Zero for movie
        private double _episode;                                        // Zero for movie
        private int _starRating;                                        // Zero-Five
        private DateTime _lastPlayedOn = DateTime.MinValue;             // Local date/time when last played

        private string _studio = "";
        private string _plot = "";
        private string _plotSummary = "";
        private string _plotSummarySource = "";
        private string _review = "";

        // Bonus
        private bool _bonus;

        // 3-D video support
        private bool _threeD;

        // (default) Ultra HD support
        private bool _is4K;

        // (default) Presentation setup for the video
        private ZoomMode _zoomMode = ZoomMode.BestFit;
        private int _zoomLevel = 100;

        private string _mimeType = "";
        private MediaLocation _location;

        private VBookmarkSet _bookmarks = new VBookmarkSet();
        private List<CategoryInSomething> _categories = new List<CategoryInSomething>();
        private List<GenreInSomething> _genres = new List<GenreInSomething>();
        private List<ParticipantInSomething> _participants = new List<ParticipantInSomething>();
        
        private Guid _series = Guid.Empty;
        #endregion

        #region constructor/destructor
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public VProgram()
        {
        }
        #endregion
        #region public functions and properties
        /// <summary>
        /// True if the item can be presented to the user and resfreshed with online data, false otherwise.
        /// </summary>
        [DataMember]
        public bool AllowRefresh
        {
            get { return _allowRefresh; }
            set { _allowRefresh = value; }
        }

        /// <summary>
        /// True if the item can be presented to the user for deletion, false otherwise.
        /// </summary>
        [DataMember]
        public bool AllowDelete
        {
            get { return _allowDelete; }
            set { _allowDelete = value; }
        }

        /// <summary>
        /// Indicates if the expiration date and time of the MediaItem is within a certain TimeSpan from Now.
        /// </summary>
        /// <param name="timeSpan">The TimeSpan to compare to the expiration time.</param>
        /// <returns>True if the expiration date/time is within the provide timeSpan</returns>
        /// <remarks>If no timeSpan is provide, the function returns true if the expiration day is before today,
        /// otherwise it returns false.</remarks>
        public bool WillExpireIn(TimeSpan? timeSpan)
        {
            if (this.Expires == DateTime.MinValue) // No expiration date/time set
                return false;

            DateTime date1;
            DateTime date2;

            if (timeSpan == null)
            {
                date1 = this.Expires.Date.AddDays(1);   // Just before midnight of the day of expiration.
                date2 = DateTime.Now;
            }
            else
            {
                date1 = this.Expires.Date;
                date2 = DateTime.Now.Add((TimeSpan)timeSpan);
            }

            if (date1 < date2) // this happens after or equal to the provided Timespan
                return true;

            return false;
        }

        /// <summary>
        /// Unique ID assigned by a remote database
        /// </summary>
        [DataMember]
        public long VDBID
        {   // Property part
            get { return _vdbID; }
            set
            {
                if (value < 0)
                    _vdbID = 0;
                else
                    _vdbID = value;
            }
        }

        /// <summary>
        /// Sort Title, defaults to an empty string
        /// </summary>
        /// <remarks>If for example TitleCutName = "Sorcerers Stone" and you are sorting 
        /// alphabetically "S" then TitleSort = "Sorcerers Stone" and TitleDisplay = "Harry Potter and the Sorcerers Stone".</remarks>
        [DataMember]
        public string TitleSort
        {   // Property part
            get { return _titleSort; }
            set
            {
                if (value == null)
                    _titleSort = "";
                else
                    _titleSort = value.Trim();
            }
        }
        /// <summary>
        /// Display Title, if empty, defaults to the same as TitleSort
        /// </summary>
        [DataMember]
        public string TitleDisplay
        {   // Property part
            get
            {
                return (_titleDisplay == "") ? _titleSort : _titleDisplay;
            }
            set
            {
                if (value == null)
                    _titleDisplay = "";
                else
                    _titleDisplay = value.Trim();
            }
        }

        /// <summary>
        /// Title of the video without any cut or temporal designation.
        /// </summary>
        [DataMember]
        public string TitleCutName
        {   // Property part
            get { return _titleCutName; }
            set
            {
                if (value == null)
                    _titleCutName = "";
                else
                    _titleCutName = value.Trim();
            }
        }

        /// <summary>
        /// Aspect ratio of the disc.
        /// </summary>
        [DataMember]
        public AspectRatio DiscAspectRatio
        {
            get { return _discAspectRatio; }
            set
            {
                _discAspectRatio = value;
            }
        }

        /// <summary>
        /// Aspect ratio of the video.
        /// </summary>
        [DataMember]
        public AspectRatio VideoAspectRatio
        {
            get { return _videoAspectRatio; }
            set
            {
                _videoAspectRatio = value;
            }
        }

        /// <summary>
        /// Rating given by the MPAA to indicate the level of violence/language or other concern in the media.
        /// </summary>
        [DataMember]
        public AudienceRating AudienceRating
        {   // Property part
            get { return _audienceRating; }
            set { _audienceRating = value; }
        }

        /// <summary>
        /// Rating set by user. 
        /// </summary>
        [DataMember]
        public AudienceRating AudienceRatingUser
        {   // Property part
            get { return _audienceRatingUser; }
            set { _audienceRatingUser = value; }
        }

        /// <summary>
        /// Date on which the video program, for example a movie was released to the public in theatres (PG, M, R..)
        /// </summary>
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

        /// <summary>
        /// Duration in seconds, zero if unknown.
        /// </summary>
        [DataMember]
        public int RunningTime
        {   // Property part
            get { return _runningTime; }
            set
            {
                if (value < 0)
                    _runningTime = 0;
                else
                    _runningTime = value;
            }
        }

        /// <summary>
        /// Season of the TV series if the video is an episode of a serie, 0 for a movie.
        /// For secondary tiltes (prefix, subtitles, versions), set this number to the leading tiltle's seaon number.
        /// </summary>
        /// <remarks>For Season Finales, set it as normal but increment the episode number by 0.5(i.e 13.5 or 13.05./// Similarly, set Season Premieres at the end of the season(i.e 12.5 or 12.05)</remarks>
        [DataMember]
        public double Season
        {   // Property part
            get { return _season; }
            set
            {
                if (value < 0)
                    _season = 0;
                else
                    _season = value;
            }
        }

        /// <summary>
        /// Read-only property returning the season as a formatted string, for example, "Movie" or "7.12".
        /// </summary>
        public string SeasonAsString
        {
            get
            {
                if (Season == 0.0)
                    return "Movie";
                else
                    return String.Format("{0:0.00}", Season);
            }
        }

        /// <summary>
        /// Number of this episode in its season, 0 for a movie
        /// </summary>
        /// <remarks>For Season Finales, set it as normal but increment the episode number by 0.5(i.e 13.5 or 13.05./// Similarly, set Season Premieres at the end of the season(i.e 12.5 or 12.05)</remarks>
        [DataMember]
        public double Episode
        {   // Property part
            get { return _episode; }
            set
            {
                if (value < 0)
                    _episode = 0;
                else
                    _episode = value;
            }
        }
        /// <summary>
        /// Read-only property returning the Episode as a formatted string, for example, "4.00".
        /// </summary>
        public string EpisodeAsString
        {
            get { return String.Format("{0:0.00}", Episode); }
        }

        /// <summary>
        /// Rating given by the user, between zero and five (stars)
        /// </summary>
        [DataMember]
        public int StarRating
        {   // Property part
            get { return _starRating; }
            set
            {
                if (value < 0)
                    _starRating = 0;
                else if (value > 5)
                    _starRating = 5;
                else
                    _starRating = value;
            }
        }
        /// <summary>
        /// Read-only property returning the Rating as a formatted string, for example, "3".
        /// </summary>
        public string StarRatingAsString
        {
            get
            {
                if (StarRating == 0)
                    return "None";
                return String.Format("{0:0}", StarRating);
            }
        }

        /// <summary>
        /// Date and time that this item was last played.
        /// </summary>
        [DataMember]
        public DateTime LastPlayedOn
        {   // Property part
            get { return _lastPlayedOn; }
            set { _lastPlayedOn = value; }
        }

        /// <summary>
        /// Studio which produced the video
        /// </summary>
        [DataMember]
        public string Studio
        {   // Property part
            get { return _studio; }
            set
            {
                if (value == null)
                    _studio = "";
                else
                    _studio = value.Trim();
            }
        }

        /// <summary>
        /// Long description of the plot.
        /// </summary>
        [DataMember]
        public string Plot
        {   // Property part
            get { return _plot; }
            set { _plot = value ?? ""; }
        }

        /// <summary>
        /// Plot Summary, maximum 4000 characters, defaults to an empty string
        /// </summary>
        [DataMember]
        public string PlotSummary
        {   // Property part
            get { return _plotSummary; }
            set
            {
                if (value == null)
                    _plotSummary = "";
                else
                    _plotSummary = value.Trim();
            }
        }

        /// <summary>
        /// Plot Summary Sources, ;defaults to an empty string
        /// </summary>
        [DataMember]
        public string PlotSummarySource
        {   // Property part
            get { return _plotSummarySource; }
            set
            {
                if (value == null)
                    _plotSummarySource = "";
                else
                    _plotSummarySource = value.Trim();
            }
        }

        /// <summary>
        /// Review or comments by the reviewer.
        /// </summary>
        [DataMember]
        public string Review
        {   // Property part
            get { return _review; }
            set { _review = value ?? ""; }
        }

        /// <summary>
        /// True is this video program is a bonus feature. (no view counts)
        /// </summary>
        [DataMember]
        public bool Bonus
        {   // Property part
            get { return _bonus; }
            set { _bonus = value; }
        }

        /// <summary>
        /// True is this video program is a 3D. Requires a setup file.
        /// </summary>
        [DataMember]
        public bool ThreeD
        {
            get { return _threeD; }
            set { _threeD = value; }
        }

        /// <summary>
        /// Default Zoom Mode (fit, stretch, zoom...)
        /// </summary>
        [DataMember]
        public ZoomMode ZoomMode
        {   // Property part
            get { return _zoomMode; }
            set { _zoomMode = value; }
        }
        /// <summary>
        /// Default zoom, in percentage (100 = normal)
        /// </summary>
        [DataMember]
        public int ZoomLevel
        {   // Property part
            get { return _zoomLevel; }
            set { _zoomLevel = value; }
        }

        // Fields specific to video media:
        /// <summary>
        /// The MIME media type of the VMI, blank if unknown.
        /// </summary>
        [DataMember]
        public string MimeType
        {   // Property part
            get { return _mimeType; }
            set
            {
                if (value == null)
                    _mimeType = "";
                else
                    _mimeType = value;
            }
        }

        /// <summary>
        /// Is the video Ultra HD, 3840x2160?
        /// This is needed for proper sort by media type.
        /// </summary>
        [DataMember]
        public bool Is4K
        {
            get { return _is4K; }
            set { _is4K = value; }
        }

        /// <summary>
        /// How the MediaItem can be accessed.
        /// </summary>
        /// <remarks>
        /// A list could have been used, but it was thought not to be the kind of path that would be backward
        /// compatible in the future by simply adding a new member to the list.
        /// </remarks>
        [DataMember]
        public MediaLocation Location
        {
            get { return _location; }
            set
            {
                _location = value;
            }
        }

        /// <summary>
        /// Bookmarks associated with a Video Program.
        /// </summary>
        [DataMember]
        public VBookmarkSet Bookmarks
        {   // Property part
            get { return _bookmarks; }
            private set
            {
                if (value == null)
                    _bookmarks = new VBookmarkSet();
                else
                    _bookmarks = value;
            }
        }
        #endregion

        #region Categories
        /// <summary>
        /// A set of categories where this site is classed.
        /// </summary>
        [DataMember]
        public List<CategoryInSomething> Categories
        {   // Property part
            get { return _categories; }
            private set { _categories = value; }
        }

        /// <summary>
        /// Adds a category to the category list, skipping empty categories, duplicates, and optionally indicating a rank.
        /// </summary>
        /// <param name="name">Category to be inserted.</param>
        /// <param name="index">Preferred rank of a category, exisitng categories will be renumbered  accordingly. If 0, defaults to last rank, terminated categories will remain at the end of the list.</param>
        public void CategoryAdd(string name, Int32 index = 0)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_categories, ref lockTaken);
                if (string.IsNullOrEmpty(name)) // Nothing to add
                    return;

                // Prevent duplicates
                foreach (CategoryInSomething cat in _categories)
                {
                    if (cat.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        return;
                }

                CategoriesRectify();

                if (index <= 0)
                    _categories.Add(new CategoryInSomething(_categories.Count + 1, name));
                else
                {
                    for (Int32 idx = (index - 1); idx < _categories.Count; idx++)
                        _categories[idx].Rank += 1;
                    _categories.Add(new CategoryInSomething(index, name));
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_categories);
            }
            CategoriesRectify();
        }

        /// <summary>
        /// Replace a category with a new category.
        /// </summary>
        /// <param name="oldName">Category to be replaced.</param>
        /// <param name="newName">Category of replacement.</param>
        /// <remarks>
        /// Does not change the rank of the category.
        /// </remarks>
        public void CategoryReplace(string oldName, string newName)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_categories, ref lockTaken);
                for (Int32 idx = (_categories.Count - 1); idx >= 0; idx--)
                {
                    if (_categories[idx].Name.Equals(oldName, StringComparison.OrdinalIgnoreCase))
                        _categories[idx].Name = newName;
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_categories);
            }
            CategoriesRectify();
        }

        /// <summary>
        /// Removes a category from the list.
        /// </summary>
        /// <param name="category">Category</param>
        /// <remarks>
        /// Remaining categories are renumbered.
        /// </remarks>
        public void CategoryRemove(string category)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_categories, ref lockTaken);
                for (Int32 idx = (_categories.Count - 1); idx >= 0; idx--)
                {
                    if (_categories[idx].Name.Equals(category, StringComparison.OrdinalIgnoreCase))
                        _categories.RemoveAt(idx);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_categories);
            }
            CategoriesRectify();
        }

        /// <summary>
        /// Sorts the categories, placing magic categories at their fixed rank, and renumbers their ranks.
        /// </summary>
        public void CategoriesRectify()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_categories, ref lockTaken);
                foreach (CategoryInSomething cat in _categories)
                {
                    // Replace the magic categories with the proper number
                    if (MagicCategoryHelper.IsMagic(cat.Name))
                        cat.Rank = MagicCategoryHelper.Rank(MagicCategoryHelper.Parse(cat.Name));
                }
                _categories.Sort();

                Int32 rank = 1;
                foreach (CategoryInSomething cat in _categories)
                    cat.Rank = rank++;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_categories);
            }
        }
        #endregion
        #region Genres
        /// <summary>
        /// A set of genres where this site is classed.
        /// </summary>
        [DataMember]
        public List<GenreInSomething> Genres
        {   // Property part
            get { return _genres; }
            private set { _genres = value; }
        }

        /// <summary>
        /// Adds a genre to the genre list, skipping empty genres, duplicates, and optionally indicating a rank.
        /// </summary>
        /// <param name="name">Genre to be inserted.</param>
        /// <param name="index">Preferred rank of a genre, exisitng genres will be renumbered  accordingly. If 0, defaults to last rank.</param>
        public void GenreAdd(string name, Int32 index = 0)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_genres, ref lockTaken);
                if (string.IsNullOrEmpty(name)) // Nothing to add
                    return;

                // Prevent duplicates
                foreach (GenreInSomething gen in _genres)
                {
                    if (gen.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        return;
                }

                GenresRectify();

                if (index <= 0)
                    _genres.Add(new GenreInSomething(_genres.Count + 1, name));
                else
                {
                    for (Int32 idx = (index - 1); idx < _genres.Count; idx++)
                        _genres[idx].Rank += 1;
                    _genres.Add(new GenreInSomething(index, name));
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_genres);
            }
            GenresRectify();
        }

        /// <summary>
        /// Replace a genre with a new genre.
        /// </summary>
        /// <param name="oldName">Genre to be replaced.</param>
        /// <param name="newName">Genre of replacement.</param>
        /// <remarks>
        /// Does not change the rank of the genre.
        /// </remarks>
        public void GenreReplace(string oldName, string newName)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_genres, ref lockTaken);
                for (Int32 idx = (_genres.Count - 1); idx >= 0; idx--)
                {
                    if (_genres[idx].Name.Equals(oldName, StringComparison.OrdinalIgnoreCase))
                        _genres[idx].Name = newName;
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_genres);
            }
            GenresRectify();
        }

        /// <summary>
        /// Removes a genre from the list.
        /// </summary>
        /// <param name="genre">Genre</param>
        /// <remarks>
        /// Remaining genres are renumbered.
        /// </remarks>
        public void GenreRemove(string genre)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_genres, ref lockTaken);
                for (Int32 idx = (_genres.Count - 1); idx >= 0; idx--)
                {
                    if (_genres[idx].Name.Equals(genre, StringComparison.OrdinalIgnoreCase))
                        _genres.RemoveAt(idx);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_genres);
            }
            GenresRectify();
        }

        /// <summary>
        /// Sorts the genres and renumbers their ranks.
        /// </summary>
        public void GenresRectify()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_genres, ref lockTaken);
                _genres.Sort();

                Int32 rank = 1;
                foreach (GenreInSomething gen in _genres)
                    gen.Rank = rank++;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_genres);
            }
        }
        #endregion
        #region Participants
        /// <summary>
        /// Participants associated with this video.
        /// </summary>
        [DataMember]
        public List<ParticipantInSomething> Participants
        {   // Property part
            get { return _participants; }
            private set { _participants = value; }
        }

        /// <summary>
        /// Adds a participant to the participant list with a given role. 
        /// Skipping empty participants, duplicates, and optionally indicating a rank.
        /// </summary>
        /// <param name="name">Name of the participant to be inserted.</param>
        /// <param name="kind">Role of the participant in the video.</param>
        /// <param name="index">Preferred rank of a participant, exisitng participants will be renumbered  accordingly. If 0, defaults to last rank.</param>
        public void ParticipantAdd(string name, ParticipantKind kind, Int32 index = 0)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_participants, ref lockTaken);
                if (string.IsNullOrEmpty(name)) // Nothing to add
                    return;

                // Prevent duplicates
                foreach (ParticipantInSomething part in _participants)
                {
                    if (part.Part.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        return;
                }

                ParticipantsRectify();

                if (index <= 0)
                    _participants.Add(new ParticipantInSomething(_participants.Count + 1, kind, name));
                else
                {
                    for (Int32 idx = (index - 1); idx < _participants.Count; idx++)
                        _participants[idx].Rank += 1;
                    _participants.Add(new ParticipantInSomething(index, kind, name));
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_participants);
            }
            ParticipantsRectify();
        }

        /// <summary>
        /// Adds a participant to the participant list with a given role. 
        /// Skipping empty participants, duplicates, and optionally indicating a rank.
        /// </summary>
        /// <param name="part">Participant to be added.</param>
        /// <param name="kind">Role of the participant in the video.</param>
        /// <param name="index">Preferred rank of a participant, exisitng participants will be renumbered  accordingly. If 0, defaults to last rank.</param>
        public void ParticipantAdd(Participant part, ParticipantKind kind, Int32 index = 0)
        {
            if (part == null)
                return;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(_participants, ref lockTaken);
                // Prevent duplicates
                foreach (ParticipantInSomething p in _participants)
                {
                    if (p.Part.Name.Equals(part.Name, StringComparison.OrdinalIgnoreCase))
                        return;
                }

                ParticipantsRectify();

                if (index <= 0)
                    _participants.Add(new ParticipantInSomething(_participants.Count + 1, kind, part.Name));
                else
                {
                    for (Int32 idx = (index - 1); idx < _participants.Count; idx++)
                        _participants[idx].Rank += 1;
                    _participants.Add(new ParticipantInSomething(index, kind, part.Name));
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_participants);
            }
            ParticipantsRectify();
        }

        /// <summary>
        /// Replace a particpant with a new name.
        /// </summary>
        /// <param name="oldName">Name of the Participant to be replaced.</param>
        /// <param name="newName">Name of the replacement.</param>
        /// <remarks>
        /// Does not change the rank of the participant.
        /// </remarks>
        public void ParticipantReplace(string oldName, string newName)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_participants, ref lockTaken);
                for (Int32 idx = (_participants.Count - 1); idx >= 0; idx--)
                {
                    if (_participants[idx].Part.Name.Equals(oldName, StringComparison.OrdinalIgnoreCase))
                        _participants[idx].Part.Name = newName;
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_participants);
            }
            ParticipantsRectify();
        }

        /// <summary>
        /// Removes a participant from the list regardless of its role.
        /// </summary>
        /// <param name="name">Name of the Participant</param>
        /// <remarks>
        /// Remaining participant(s) with the same role are re-rank-ed.
        /// </remarks>
        public void ParticipantRemove(string name)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_participants, ref lockTaken);
                for (Int32 idx = (_participants.Count - 1); idx >= 0; idx--)
                {
                    if (_participants[idx].Part.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        _participants.RemoveAt(idx);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_participants);
            }
            ParticipantsRectify();
        }

        /// <summary>
        /// Sorts the participants and renumbers their ranks within each role.
        /// </summary>
        public void ParticipantsRectify()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_participants, ref lockTaken);
                _participants.Sort();
                
                Int32 rank;
                foreach (ParticipantKind kind in Enum.GetValues(typeof(ParticipantKind)))
                {
                    rank = 1;
                    foreach (ParticipantInSomething part in _participants.ToList(kind))
                        part.Rank = rank++;
                }
                _participants.Sort();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_participants);
            }
        }
        #endregion

        #region Series
        /// <summary>
        /// ID of the containing series is is member of one.
        /// </summary>
        [DataMember]
        public Guid Series
        {
            get { return _series; }
            set { _series = value; }
        }
        #endregion

        #region IDeepCloneable<VProgram> Members
        public VProgram DeepClone()
        {
            VProgram clone = (VProgram)this.MemberwiseClone();
            clone._onPropertyChanged = null;

            clone._categories = new List<CategoryInSomething>();
            if (this._categories != null)
            {
                foreach (CategoryInSomething cat in this._categories)
                {
                    clone._categories.Add(new CategoryInSomething(cat.Rank, cat.Name));
                }
                clone.CategoriesRectify();
            }

            clone._genres = new List<GenreInSomething>();
            if (this._genres != null)
            {
                foreach (GenreInSomething gen in this._genres)
                {
                    clone._genres.Add(new GenreInSomething(gen.Rank, gen.Name));
                }
                clone.GenresRectify();
            }

            clone._participants = new List<ParticipantInSomething>();
            if (this._participants != null)
            {
                foreach (ParticipantInSomething part in this._participants)
                {
                    clone._participants.Add(new ParticipantInSomething(part.Rank, part.Kind, part.Part.Name));
                }
                clone.ParticipantsRectify();
            }

            clone._bookmarks = new VBookmarkSet();
            if (this._bookmarks != null)
            {
                clone._bookmarks.Start = this._bookmarks.Start;
                clone._bookmarks.List.AddRange(this._bookmarks.List);
            }

            return clone;
        }
        #endregion

        #region Miscellaneous
        public override string ToString()
        {
            return "\"" + TitleSort +  "\" (" + base.ToString() + ")";
        }
        #endregion
    }
}
