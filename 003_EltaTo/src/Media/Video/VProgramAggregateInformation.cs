/*
 * Summarizes a set of video programs into one record of totals, extremes, ratings and the
 * categories, genres, actors and directors they all share. Aggregate fills the properties, and
 * every one of them except LastPlayedOn has a private setter. It resets the aggregated values,
 * walks the programs once and folds each visible one into running state. It then replaces any
 * shared list that is still null with an empty one. Through out parameters it returns the latest
 * creation and edit times, the earliest expiry and whether anything was visible. SeasonsAsString
 * and ToString format the result, and DeepClone copies it with fresh shared lists.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using PC = EltaTo.Media.Properties.Resources;
using EltaTo.Media.Generic;
using Alvotor.Utilities.Cloning;
using Alvotor.Utilities.Extensions;

#endregion

namespace EltaTo.Media.Video
{
    //-----------------------------------------------------------------------

    [DataContract(Name = "Aggregate", Namespace = Constants.NS_2012)]
    public class VProgramAggregateInformation : IDeepCloneable<VProgramAggregateInformation>
    {
        //-----------------------------------------------------------------------
        #region Public properties

        [DataMember]
        public int ProgramCount { 
            // Counts every visible program, bonus ones included, whereas EpisodeCount leaves bonus
            // programs out.
            get { return this._programCount; }
            private set { this._programCount = value; }
        }

        [DataMember]
        public int RunningTime {
            // Sum of RunningTime over visible non-bonus programs; ToString labels the total as
            // minutes.
            get { return this._runningTime; }
            private set { this._runningTime = value; }
        }

        [DataMember]
        public ReleaseDate ReleaseDate { 
            // Earliest valid release date among visible non-bonus programs; it keeps the reset
            // value when none of them has a valid date.
            get { return this._releaseDate; }
            private set { this._releaseDate = value; }
        }

        [DataMember]
        public AudienceRating AudienceRating { 
            // Lowest rated value by enum order, while AudienceRatingUser keeps the highest; both
            // stay NotRated when no contributing program is rated.
            get { return this._audienceRating; }
            private set { this._audienceRating = value; }
        }

        [DataMember]
        public AudienceRating AudienceRatingUser { 
            get { return this._audienceRatingUser; }
            private set { this._audienceRatingUser = value; }
        }

        [DataMember]
        public AspectRatio VideoAspectRatio { 
            // Smallest known aspect ratio by enum order; see Aggregate for how the first
            // contributing program seeds it.
            get { return this._videoAspectRatio; }
            private set { this._videoAspectRatio = value; }
        }

        [DataMember]
        public bool Any3D {
            // Becomes true once any visible non-bonus program has ThreeD set, and Aggregate never
            // clears it again within a pass.
            get { return this._any3D; }
            private set { this._any3D = value; }
        }

        [DataMember]
        public List<double> Seasons {
            // Distinct positive season numbers in the order they were first met; SeasonsAsString
            // sorts this same list.
            get { return this._seasons; }
            private set { this._seasons = value; }
        }

        public string SeasonsAsString {
            get
            {
                // Sorts the stored list in place, so reading this property, including through
                // ToString, reorders Seasons itself.
                this._seasons.Sort();
                StringBuilder sb = new StringBuilder();
                int count = 0;
                foreach(double d in this._seasons)
                {
                    // Each value is narrowed to float and printed with at most two decimals, so
                    // seasons 2, 1 and 1.5 come out as "1, 1.5, 2"; an empty list gives an empty
                    // string.
                    float f = (float)d;
                    count++;
                    sb.Append(String.Format("{0:0.##}",f));
                    // The running count leaves the separator off after the last entry.
                    if (count != this._seasons.Count) sb.Append(", ");
                }
                return sb.ToString();
            }
        }

        [DataMember]
        public int EpisodeCount {
            get { return this._episodeCount; }
            private set { this._episodeCount = value; }
        }

        [DataMember]
        public int StarRatingPeak {
            // Highest star rating from 1 to 5 seen; 0 means no program had a rating in that range.
            get { return this._starRatingPeak; }
            private set { this._starRatingPeak = value; }
        }

        [DataMember]
        public double StarRatingAverage {
            // Mean of the in-range star ratings, kept alongside StarRatingCount so Aggregate can
            // extend it one rating at a time.
            get { return this._starRatingAverage; }
            private set { this._starRatingAverage = value; }
        }

        [DataMember]
        public int StarRatingCount {
            get { return this._starRatingCount; }
            private set { this._starRatingCount = value; }
        }

        [DataMember]
        public DateTime LastPlayedOn {
            // Most recent play time across visible non-bonus programs, or DateTime.MinValue if
            // none was played; its setter is public, so code outside Aggregate can also change it.
            get { return this._lastPlayedOn; }
            set { this._lastPlayedOn = value; }
        }

        [DataMember]
        public List<string> CategoriesCommon {
            // Category names found on every visible non-bonus program that has categories;
            // programs without categories do not narrow it.
            get { return this._categoriesCommon; }
            private set { this._categoriesCommon = value; }
        }

        [DataMember]
        public List<string> GenresCommon {
            // Built the same way as CategoriesCommon, from genre names.
            get { return this._genresCommon; }
            private set { this._genresCommon = value; }
        }

        [DataMember]
        public List<Participant> ActorsCommon {
            // Actors shared by every visible non-bonus program that lists at least one actor;
            // DirectorsCommon is built the same way from directors.
            get { return this._actorsCommon; }
            private set { this._actorsCommon = value; }
        }

        [DataMember]
        public List<Participant> DirectorsCommon {
            get { return this._directorsCommon; }
            private set { this._directorsCommon = value; }
        }


        #endregion

        #region Process

        /// <summary>
        /// Recomputes every aggregate from programs in one pass. Hidden programs are skipped
        /// entirely. Bonus programs affect only the dates, the visible flag and ProgramCount. With
        /// no visible program the caller gets MinValue dates and false back.
        /// </summary>
        public void Aggregate(IEnumerable<VProgram> programs, out DateTime created, out DateTime edited, out DateTime expires, out bool visible)
        {
            created = DateTime.MinValue;
            edited = DateTime.MinValue;
            expires = DateTime.MinValue;
            visible = false;

            // A null sequence returns before the reset, so the previous aggregate values stay in
            // place while the out values are already at their defaults.
            if (programs == null) return;

            this.RunningTime    = 0;
            this.ReleaseDate    = new ReleaseDate(0,0,0);
            this.AudienceRating = AudienceRating.NotRated;
            this.AudienceRatingUser = AudienceRating.NotRated;
            this.VideoAspectRatio = AspectRatio.Unknown;
            this.Seasons = new List<double>();
            this.EpisodeCount = 0;
            this.ProgramCount = 0;
            this.StarRatingAverage = 0.0;
            this.StarRatingCount = 0;
            this.StarRatingPeak = 0;
            this.Any3D = false;
            this.LastPlayedOn = DateTime.MinValue;
            // Null rather than empty marks a shared list as not started yet, so the first
            // contributing program seeds it instead of being intersected with nothing.
            this.CategoriesCommon = null;
            this.GenresCommon     = null;
            this.ActorsCommon     = null;
            this.DirectorsCommon  = null;

            foreach (VProgram p in programs)
            {
                if (p.Visible == false) continue;

                // Created and edited keep the latest value seen; MinValue counts as unset, so the
                // first visible program seeds each.
                if (created == DateTime.MinValue || created.CompareTo(p.Created) < 0) created = p.Created;
                if (edited == DateTime.MinValue || edited.CompareTo(p.Edited) < 0) edited = p.Edited;
                // Expires keeps the earliest real date, and programs whose expiry is MinValue are
                // ignored. For example, expiries MinValue, March and January give January, and
                // expires stays MinValue only if no program has an expiry.
                if (p.Expires != DateTime.MinValue)
                {
                    if (expires == DateTime.MinValue) expires = p.Expires;
                    else if (expires.CompareTo(p.Expires) > 0) expires = p.Expires;
                }
                visible = true;

                // Bonus programs are counted and feed the dates above, but they skip every
                // remaining aggregate.
                if (p.Bonus == true)
                {
                    this.ProgramCount += 1;
                    continue;
                }

                this.RunningTime += p.RunningTime;
                // The current value is replaced whenever it fails IsValid, which is how the reset
                // placeholder gets overwritten; after that only an earlier date replaces it, and a
                // new ReleaseDate is built from the program's.
                if (p.ReleaseDate != null && p.ReleaseDate.IsValid())
                {
                    if (this.ReleaseDate.IsValid() == false) this.ReleaseDate = new ReleaseDate(p.ReleaseDate);
                    else if (p.ReleaseDate < this.ReleaseDate) this.ReleaseDate = new ReleaseDate(p.ReleaseDate);
                }
                if (p.AudienceRating != AudienceRating.NotRated)
                {
                    if (this.AudienceRating == AudienceRating.NotRated || p.AudienceRating < this.AudienceRating) this.AudienceRating = p.AudienceRating;
                }
                if (p.AudienceRatingUser != AudienceRating.NotRated)
                {
                    if (this.AudienceRatingUser == AudienceRating.NotRated || p.AudienceRatingUser > this.AudienceRatingUser) this.AudienceRatingUser = p.AudienceRatingUser;
                }
                // The first program sets the ratio even when its own is Unknown. While the value
                // stays Unknown, each following program overwrites it; once it is known, only a
                // smaller known ratio replaces it.
                if (this.VideoAspectRatio == AspectRatio.Unknown) this.VideoAspectRatio = p.VideoAspectRatio;
                else if (p.VideoAspectRatio != AspectRatio.Unknown && p.VideoAspectRatio < this.VideoAspectRatio) this.VideoAspectRatio = p.VideoAspectRatio;
                
                if (p.ThreeD == true) this.Any3D = true;
                
                // A season of 0 or below means no season, and the Contains check keeps duplicates
                // out.
                if (p.Season > 0 && !this.Seasons.Contains(p.Season)) this.Seasons.Add(p.Season);
                
                if (p.Bonus == false) this.EpisodeCount += 1;
                this.ProgramCount += 1;

                // Only ratings from 1 to 5 take part; anything else leaves the peak, average and
                // count unchanged.
                if (p.StarRating > 0)
                {
                    if (p.StarRating >= 1 && p.StarRating <= 5)
                    {
                        if (this.StarRatingPeak < p.StarRating) this.StarRatingPeak = p.StarRating;
                        // An average of 0 or a count of 0 both restart the running mean at this
                        // rating.
                        if (this.StarRatingAverage == 0.0 || this.StarRatingCount == 0)
                        {
                            this.StarRatingAverage = p.StarRating;
                            this.StarRatingCount = 1;
                        }
                        else
                        {
                            // The previous total is rebuilt as average times count, the new rating
                            // is added and the sum is divided by the new count. For example, an
                            // average of 4 over 1 rating plus a 2 gives (4 + 2) / 2 = 3 over 2
                            // ratings.
                            double previousStarRatingTotal = this.StarRatingAverage * this.StarRatingCount;
                            this.StarRatingCount += 1;
                            this.StarRatingAverage = (previousStarRatingTotal + p.StarRating).SafeDivide(this.StarRatingCount);
                        }
                    }
                }

                // MinValue means never played and is ignored; otherwise the later time wins.
                if (p.LastPlayedOn.Equals(DateTime.MinValue) == false)
                {
                    if (this.LastPlayedOn.Equals(DateTime.MinValue) || p.LastPlayedOn > this.LastPlayedOn) this.LastPlayedOn = p.LastPlayedOn;
                }

                // Intersect keeps only shared names, using default case-sensitive string equality,
                // and drops duplicates, so {Drama, Crime} followed by {Crime, Comedy} leaves
                // {Crime}.
                if (p.Categories != null && p.Categories.Count > 0)
                {
                        if (this.CategoriesCommon == null) this.CategoriesCommon = p.Categories.Select(a => a.Name).ToList();
                        else
                        {
                            var pcategories = p.Categories.Select(a => a.Name).ToList();
                            var sharedCategories = this.CategoriesCommon.Intersect(pcategories).ToList();
                            this.CategoriesCommon = sharedCategories;
                        }
                }
                if (p.Genres != null && p.Genres.Count > 0)
                {
                        if (this.GenresCommon == null) this.GenresCommon = p.Genres.Select(a => a.Name).ToList();
                        else
                        {
                            var pgenres = p.Genres.Select(a => a.Name).ToList();
                            var sharedGenres = this.GenresCommon.Intersect(pgenres).ToList();
                            this.GenresCommon = sharedGenres;
                        }
                }
                if (p.Participants != null)
                {
                    // Entries are filtered by Kind and reduced to their Part, so actors and
                    // directors are tracked apart; a program with no actors leaves ActorsCommon as
                    // it was.
                    List<Participant> participantActors = p.Participants.Where(a => a.Kind == ParticipantKind.Actor).Select(a => a.Part).ToList();
                    if (participantActors.Count > 0)
                    {
                        if (this.ActorsCommon == null)
                        {
                            this.ActorsCommon = participantActors;
                        }
                        else
                        {
                            var pactors = participantActors;
                            // Intersect relies on Participant's own equality to decide which
                            // actors are shared, and the same holds for directors below.
                            var sharedActors = this.ActorsCommon.Intersect(pactors).ToList();
                            this.ActorsCommon = sharedActors;
                        }
                    }

                    List<Participant> participantDirectors = p.Participants.Where(a => a.Kind == ParticipantKind.Director).Select(a => a.Part).ToList();
                    if (participantDirectors.Count > 0)
                    {
                        if (this.DirectorsCommon == null)
                        {
                            this.DirectorsCommon = participantDirectors;
                        }
                        else
                        {
                            var pdirs = participantDirectors;
                            var sharedDirs = this.DirectorsCommon.Intersect(pdirs).ToList();
                            this.DirectorsCommon = sharedDirs;
                        }
                    }
                }
            }

            // Lists that no program contributed to become empty rather than null, so after a call
            // with a non-null sequence ToString and callers can enumerate all four.
            if (this.CategoriesCommon == null)
            {
                this.CategoriesCommon = new List<string>();
            }
            if (this.GenresCommon == null)
            {
                this.GenresCommon = new List<string>();
            }
            if (this.ActorsCommon == null)
            {
                this.ActorsCommon = new List<Participant>();
            }
            if (this.DirectorsCommon == null)
            {
                this.DirectorsCommon = new List<Participant>();
            }

        }

        #endregion

        #region Display

        /// <summary>
        /// Builds a one-line summary in which each shared list is sorted and every entry is
        /// followed by a comma and a space. Reading SeasonsAsString here sorts Seasons as a side
        /// effect.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Agg: ");
            sb.Append(this.ReleaseDate);
            sb.Append(", ");
            sb.Append(this.RunningTime);
            sb.Append(" min, ");
            sb.Append(this.AudienceRating);
            sb.Append(" (");
            sb.Append(AudienceRatingUser);
            sb.Append(") ");
            sb.Append(VideoAspectRatio);
            sb.Append("  Ep:");
            sb.Append(this.EpisodeCount);
            sb.Append(" (");
            sb.Append(this.ProgramCount);
            sb.Append(") Se:");
            sb.Append(this.SeasonsAsString);
            sb.Append("  Star:");
            sb.Append(this.StarRatingAverage);
            sb.Append("/");
            sb.Append(this.StarRatingCount);
            sb.Append(" [");
            sb.Append(this.StarRatingPeak);
            sb.Append("]  ");
            sb.Append("Cat:");
            foreach(string s in CategoriesCommon.OrderBy(a => a))
            {
                sb.Append(s + ", ");
            }
            sb.Append(" ");
            sb.Append("Genre:");
            foreach(string s in GenresCommon.OrderBy(a=>a))
            {
                sb.Append(s + ", ");
            }
            sb.Append(" ");
            sb.Append("Dir:");
            foreach (var s in this.DirectorsCommon.OrderBy(a => a))
            {
                sb.Append(s.Display + ", ");
            }
            sb.Append(" ");
            sb.Append("Actor:");
            foreach (var s in this.ActorsCommon.OrderBy(a => a))
            {
                sb.Append(s.Display + ", ");
            }
            sb.Append(" ");

            return sb.ToString();
	    }

        #endregion

        #region Standard Interfaces

        /// <summary>
        /// After MemberwiseClone the four shared-item lists are replaced with new lists, so adding
        /// to or removing from them in the clone leaves the original alone. Strings are reused,
        /// each Participant is rebuilt from its Name alone, and a null list in the source becomes
        /// an empty one.
        /// </summary>
        public VProgramAggregateInformation DeepClone()
        {
            VProgramAggregateInformation v = (VProgramAggregateInformation)this.MemberwiseClone();

            v._categoriesCommon = new List<string>();
            if (this._categoriesCommon != null)
            {
                foreach (string category in this._categoriesCommon) v._categoriesCommon.Add(category);
            }

            v._genresCommon = new List<string>();
            if (this._genresCommon != null)
            {
                foreach (string genre in this._genresCommon) v._genresCommon.Add(genre);
            }

            v._actorsCommon = new List<Participant>();
            if (this._actorsCommon != null)
            {
                foreach (Participant actor in this._actorsCommon) v._actorsCommon.Add(new Participant(actor.Name));
            }

            v._directorsCommon = new List<Participant>();
            if (this._directorsCommon != null)
            {
                foreach (Participant director in this._directorsCommon) v._directorsCommon.Add(new Participant(director.Name));
            }

            return v;
        }

        #endregion

        #region Variables

        /// <summary>
        /// These initial values match what Aggregate resets to, so a new instance reads the same as
        /// one aggregated over no visible programs.
        /// </summary>
        private int _programCount = 0;

        private int _runningTime = 0;

        private ReleaseDate _releaseDate = new ReleaseDate(0,0,0);

        private AudienceRating _audienceRating = AudienceRating.NotRated;

        private AudienceRating _audienceRatingUser = AudienceRating.NotRated;

        private AspectRatio _videoAspectRatio = AspectRatio.Unknown;
        
        private bool _any3D = false;

        private List<double> _seasons = new List<double>();

        private int _episodeCount = 0;

        private int _starRatingPeak = 0;

        private double _starRatingAverage = 0.0;

        private int _starRatingCount = 0;

        private DateTime _lastPlayedOn = DateTime.MinValue;

        private List<string> _categoriesCommon = new List<string>();
        
        private List<string> _genresCommon = new List<string>();

        private List<Participant> _actorsCommon = new List<Participant>();

        private List<Participant> _directorsCommon = new List<Participant>();
        

        #endregion



    }

    //-----------------------------------------------------------------------
}
