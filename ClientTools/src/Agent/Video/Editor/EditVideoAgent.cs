/*
 * Builds the fields of an add or edit into one VideoChanges and sends it as a single
 * editor-service call through the private Start. Each public StartAdd or StartEdit overload covers
 * the fields one kind of item has: Changes fills those all kinds share, and SeriesChanges or
 * ProgramChanges add the rest. The changes, including the art bytes, are built on the caller's
 * thread before Run is called, so the art stream is fully read (and disposed when owned) by the
 * time a Start method returns. Start runs the call inside Run, catches whatever it throws and
 * hands the result or error to OnComplete through Complete, while NotifyCancelled reports a
 * cancelled outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EltaTo.DRADEREX.ClientTools.Service;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.Media.Video.Bookmarks;

namespace EltaTo.DRADEREX.ClientTools.Agent.Video.Editor
{
    /// <summary>
    /// Adds, edits and deletes series, mediums and programs (U = VSeries, VMedium or VProgram), and moves
    /// programs into series of their own. In an edit, a null argument leaves that field as it is. New art
    /// is read from the stream given (disposed after when ownsArt is set) and goes up as its bytes;
    /// without it, artMD5 names art the server already holds. OnComplete brings the saved item.
    /// </summary>
    public class EditVideoAgent<U> : AgentBase where U : MediaItem
    {
        /// <summary>
        /// result is what the editor call returned: the AddVideo or EditVideos value, or null for
        /// delete and both expands. cancelled is true only when raised from NotifyCancelled.
        /// </summary>
        public delegate void CompleteDelegate(bool cancelled, Exception error, object result);

        /// <summary>
        /// Changed only through the base Add and Remove, and read through Handlers each time an
        /// outcome is raised.
        /// </summary>
        private CompleteDelegate _onComplete = null;

        public event CompleteDelegate OnComplete { add { Add(ref _onComplete, value); } remove { Remove(ref _onComplete, value); } }

        public EditVideoAgent(DRADEREXServerAddress serverAddress)
            : base(serverAddress)
        {
        }

        /// <summary>Adds a series (title = the sort title).</summary>
        public void StartAdd(string artMD5, Stream art, bool ownsArt, bool? allowDelete, bool? allowRefresh, long? vdbid,
            string title, string titleDisplay, string description, string descriptionSource)
        {
            // A failure while reading the art stream throws out of StartAdd itself, because
            // Changes runs here before Start; it never reaches OnComplete.
            VideoChanges changes = SeriesChanges(artMD5, art, ownsArt, allowDelete, allowRefresh, vdbid, title, titleDisplay, description, descriptionSource);
            // Guid.Empty stands in the parent slot: a series is added under no medium, while the
            // program overload passes mediumGuid there.
            Start(e => e.AddVideo(Credentials(), typeof(U).Name, Guid.Empty, changes));
        }

        /// <summary>Edits series.</summary>
        public void StartEdit(List<Guid> guids, string artMD5, Stream art, bool ownsArt, bool? allowDelete, bool? allowRefresh, long? vdbid,
            string title, string titleDisplay, string description, string descriptionSource)
        {
            // One EditVideos call applies the same series fields to every guid in the list.
            StartEdit(guids, SeriesChanges(artMD5, art, ownsArt, allowDelete, allowRefresh, vdbid, title, titleDisplay, description, descriptionSource));
        }

        /// <summary>Edits mediums (title = the sort title; discSide " ", "A" or "B").</summary>
        public void StartEdit(List<Guid> guids, string artMD5, Stream art, bool ownsArt, bool? allowDelete, bool? allowRefresh, long? vdbid,
            string title, string titleDisplay, MediumKind? kind, string regionIDs, int? discNumber, string discSide, int? discCount)
        {
            // A medium has no description, so the shared Changes is used here instead of
            // SeriesChanges, and the medium fields are added after it.
            VideoChanges changes = Changes(artMD5, art, ownsArt, allowDelete, allowRefresh, vdbid, title, titleDisplay);
            changes.MediumKind = kind;
            changes.RegionIDs = regionIDs;
            changes.DiscNumber = discNumber;
            changes.DiscSide = discSide;
            changes.DiscCount = discCount;
            StartEdit(guids, changes);
        }

        /// <summary>Adds a program to the medium mediumGuid.</summary>
        public void StartAdd(Guid mediumGuid, string artMD5, Stream art, bool ownsArt, DateTime expires, bool visible, bool allowDelete, bool allowRefresh,
            long? vdbid, string titleSort, string titleDisplay, string titleCutName,
            AspectRatio discAspectRatio, AspectRatio videoAspectRatio, AudienceRating audienceRating, AudienceRating audienceRatingUser,
            ReleaseDate releaseDate, int runningTime, bool threeD, double season, double episode, int starRating,
            string studio, string plot, string plotSummary, string plotSummarySource, string review, bool bonus, ZoomMode zoomMode, int zoomLevel,
            List<CategoryInSomething> categories, List<GenreInSomething> genres, List<ParticipantInSomething> participants, Guid series)
        {
            // lastPlayedOn and bookmarks go as null, so a new program can't be given them here;
            // only the program edit overload sets them.
            VideoChanges changes = ProgramChanges(artMD5, art, ownsArt, expires, visible, allowDelete, allowRefresh, vdbid, titleSort, titleDisplay, titleCutName,
                discAspectRatio, videoAspectRatio, audienceRating, audienceRatingUser, releaseDate, runningTime, threeD, season, episode, starRating, null,
                studio, plot, plotSummary, plotSummarySource, review, bonus, zoomMode, zoomLevel, null, categories, genres, participants, series);
            Start(e => e.AddVideo(Credentials(), typeof(U).Name, mediumGuid, changes));
        }

        /// <summary>Edits programs; a bulk edit names the one field it sets.</summary>
        public void StartEdit(List<Guid> guids, string artMD5, Stream art, bool ownsArt, DateTime? expires = null, bool? visible = null, bool? allowDelete = null, bool? allowRefresh = null,
            long? vdbid = null, string titleSort = null, string titleDisplay = null, string titleCutName = null,
            AspectRatio? discAspectRatio = null, AspectRatio? videoAspectRatio = null, AudienceRating? audienceRating = null, AudienceRating? audienceRatingUser = null,
            ReleaseDate releaseDate = null, int? runningTime = null, bool? threeD = null, double? season = null, double? episode = null, int? starRating = null,
            DateTime? lastPlayedOn = null, string studio = null, string plot = null, string plotSummary = null, string plotSummarySource = null, string review = null,
            bool? bonus = null, ZoomMode? zoomMode = null, int? zoomLevel = null, VBookmarkSet bookmarks = null,
            List<CategoryInSomething> categories = null, List<GenreInSomething> genres = null, List<ParticipantInSomething> participants = null, Guid? series = null)
        {
            // Every optional parameter defaults to null, so a caller names only what to change.
            // For example, StartEdit(guids, null, null, false, visible: false) sends Visible =
            // false with every other field null.
            StartEdit(guids, ProgramChanges(artMD5, art, ownsArt, expires, visible, allowDelete, allowRefresh, vdbid, titleSort, titleDisplay, titleCutName,
                discAspectRatio, videoAspectRatio, audienceRating, audienceRatingUser, releaseDate, runningTime, threeD, season, episode, starRating, lastPlayedOn,
                studio, plot, plotSummary, plotSummarySource, review, bonus, zoomMode, zoomLevel, bookmarks, categories, genres, participants, series));
        }

        /// <summary>Deletes the item; deleting the last program of a medium deletes the medium.</summary>
        public void StartDelete(Guid guid)
        {
            // DeleteVideo returns nothing, so the lambda returns null to fit Start's Func, and
            // OnComplete's result is null.
            Start(e => { e.DeleteVideo(Credentials(), typeof(U).Name, guid); return null; });
        }

        /// <summary>Moves each movie (season 0) of the series into a series of its own; moviesOnly false moves every program.</summary>
        public void StartExpandSeries(Guid seriesGuid, bool moviesOnly)
        {
            // Like delete, this returns null as the result, so OnComplete reports only success or
            // error.
            Start(e => { e.ExpandSeries(Credentials(), seriesGuid, moviesOnly); return null; });
        }

        /// <summary>Gives each program a series of its own.</summary>
        public void StartExpandPrograms(List<Guid> programGuids)
        {
            Start(e => { e.ExpandPrograms(Credentials(), programGuids); return null; });
        }

        /// <summary>
        /// Every edit overload ends here, so a list of guids gets one request that carries the same
        /// changes for all of them.
        /// </summary>
        private void StartEdit(List<Guid> guids, VideoChanges changes)
        {
            Start(e => e.EditVideos(Credentials(), typeof(U).Name, guids, changes));
        }

        /// <summary>
        /// The editor contract reaches call through Editor, and whatever call returns becomes
        /// OnComplete's result.
        /// </summary>
        private void Start(Func<IVideoEditorContract, object> call)
        {
            Run(delegate
            {
                object result = null;
                Exception error = null;
                try
                {
                    // Exceptions from the service call, connection failures included, are caught
                    // below, so Complete is still reached with either a result or an error.
                    result = Editor(call);
                }
                catch (Exception e)
                {
                    error = e;
                }
                // The handlers are looked up inside the lambda, at the point Complete runs it, not
                // when Start was called.
                Complete(() => { CompleteDelegate h = Handlers(ref _onComplete); if (h != null) { h(false, error, result); } });
            });
        }

        /// <summary>
        /// A cancelled outcome carries neither an error nor a result.
        /// </summary>
        protected override void NotifyCancelled()
        {
            CompleteDelegate h = Handlers(ref _onComplete);
            if (h != null) { h(true, null, null); }
        }

        /// <summary>The fields every kind of item has.</summary>
        private static VideoChanges Changes(string artMD5, Stream art, bool ownsArt, bool? allowDelete, bool? allowRefresh, long? vdbid, string titleSort, string titleDisplay)
        {
            // ArtMD5 is set whether or not art is given, so with new art both the bytes and artMD5
            // are sent.
            VideoChanges changes = new VideoChanges { ArtMD5 = artMD5, AllowDelete = allowDelete, AllowRefresh = allowRefresh, VdbID = vdbid, TitleSort = titleSort, TitleDisplay = titleDisplay };
            if (art != null)
            {
                MemoryStream bytes = new MemoryStream();
                // CopyTo reads from the stream's current position to its end, so a stream that has
                // already been read to the end gives an empty byte array.
                art.CopyTo(bytes);
                changes.Art = bytes.ToArray();
                // The stream is disposed only after its bytes are copied. When ownsArt is false it
                // stays open, left at its end.
                if (ownsArt) { art.Dispose(); }
            }
            return changes;
        }

        private static VideoChanges SeriesChanges(string artMD5, Stream art, bool ownsArt, bool? allowDelete, bool? allowRefresh, long? vdbid,
            string title, string titleDisplay, string description, string descriptionSource)
        {
            // A series' title fills TitleSort, as the StartAdd summary states.
            VideoChanges changes = Changes(artMD5, art, ownsArt, allowDelete, allowRefresh, vdbid, title, titleDisplay);
            changes.Description = description;
            changes.DescriptionSource = descriptionSource;
            return changes;
        }

        private static VideoChanges ProgramChanges(string artMD5, Stream art, bool ownsArt, DateTime? expires, bool? visible, bool? allowDelete, bool? allowRefresh,
            long? vdbid, string titleSort, string titleDisplay, string titleCutName,
            AspectRatio? discAspectRatio, AspectRatio? videoAspectRatio, AudienceRating? audienceRating, AudienceRating? audienceRatingUser,
            ReleaseDate releaseDate, int? runningTime, bool? threeD, double? season, double? episode, int? starRating, DateTime? lastPlayedOn,
            string studio, string plot, string plotSummary, string plotSummarySource, string review, bool? bonus, ZoomMode? zoomMode, int? zoomLevel,
            VBookmarkSet bookmarks, List<CategoryInSomething> categories, List<GenreInSomething> genres, List<ParticipantInSomething> participants, Guid? series)
        {
            // The program fields are set one by one after the shared ones. Any field left null
            // stays out of a bulk edit.
            VideoChanges changes = Changes(artMD5, art, ownsArt, allowDelete, allowRefresh, vdbid, titleSort, titleDisplay);
            changes.Expires = expires;
            changes.Visible = visible;
            changes.TitleCutName = titleCutName;
            changes.DiscAspectRatio = discAspectRatio;
            changes.VideoAspectRatio = videoAspectRatio;
            changes.AudienceRating = audienceRating;
            changes.AudienceRatingUser = audienceRatingUser;
            changes.ReleaseDate = releaseDate;
            changes.RunningTime = runningTime;
            changes.ThreeD = threeD;
            changes.Season = season;
            changes.Episode = episode;
            changes.StarRating = starRating;
            changes.LastPlayedOn = lastPlayedOn;
            changes.Studio = studio;
            changes.Plot = plot;
            changes.PlotSummary = plotSummary;
            changes.PlotSummarySource = plotSummarySource;
            changes.Review = review;
            changes.Bonus = bonus;
            changes.ZoomMode = zoomMode;
            changes.ZoomLevel = zoomLevel;
            changes.Bookmarks = bookmarks;
            changes.Categories = categories;
            changes.Genres = genres;
            changes.Participants = participants;
            // In the add overload a non-null Guid always arrives here. In an edit, null leaves the
            // program's series as it is.
            changes.Series = series;
            return changes;
        }
    }
}
