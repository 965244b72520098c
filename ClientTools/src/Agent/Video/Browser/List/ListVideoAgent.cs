using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using EltaTo.DRADEREX.ClientTools.Service;
using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.List
{
    /// <summary>
    /// Lists series, mediums or programs (U = VSeries, VMedium or VProgram), filtered and sorted by the
    /// server, in pages that arrive through OnProgress.
    /// </summary>
    public class ListVideoAgent<U> : ListVAgent where U : MediaItem
    {
        /// <summary>The item to select once the list is complete, and its place in the list (-1 = not in it).</summary>
        public class PostFetchSelection
        {
            public Guid Guid { get; private set; }
            public int Index { get; private set; }

            public PostFetchSelection(Guid guid, int index)
            {
                Guid = guid;
                Index = index;
            }
        }

        public delegate void ProgressDelegate(object sender, int percent, List<U> items, int total);
        public delegate void CompleteDelegate(object sender, List<U> items, int total, bool cancelled, Exception error, PostFetchSelection postFetchSelection);

        private ProgressDelegate _onProgress = null;
        private CompleteDelegate _onComplete = null;

        public event ProgressDelegate OnProgress { add { Add(ref _onProgress, value); } remove { Remove(ref _onProgress, value); } }
        public event CompleteDelegate OnComplete { add { Add(ref _onComplete, value); } remove { Remove(ref _onComplete, value); } }

        private readonly bool _all;

        /// <summary>all lists hidden and expired items too.</summary>
        public ListVideoAgent(DRADEREXServerAddress serverAddress, int pageSize, bool all)
            : base(serverAddress, pageSize)
        {
            _all = all;
        }

        /// <summary>Whatever the caller wants back with the list.</summary>
        public object Context { get; set; }

        /// <summary>
        /// Fetches count items from offset on (count -1 = all) that carry the category, the genre, every
        /// participation (kind Unknown = any kind) and every search term in their display title, that lie on
        /// the medium and in the series (Guid.Empty, null and empty = no filter) and are rated for the
        /// ratingCeiling audience (NotRated = any), sorted by sortByField ("" = the sort title). OnComplete
        /// then names selectAfterFetch (Guid.Empty = none) with its place in the list. Events go to raiseOn,
        /// or to the caller's SynchronizationContext when null. The first request waits delayMilliseconds.
        /// </summary>
        public void Start(int offset, int count, string category, string genre, Participation[] participation, string[] searchTerms,
            Guid mediumFilter, Guid selectAfterFetch, Guid seriesFilter, AudienceRating ratingCeiling, SynchronizationContext raiseOn,
            string sortByField, bool ascending, int delayMilliseconds)
        {
            Participation[] participations = participation ?? new Participation[0];
            VideoQuery query = new VideoQuery
            {
                ItemType = typeof(U).Name,
                Category = category,
                Genre = genre,
                ParticipantNames = participations.Select(p => p.Name).ToList(),
                ParticipantKinds = participations.Select(p => p.Kind).ToList(),
                SearchTerms = (searchTerms == null) ? null : searchTerms.ToList(),
                MediumGuid = mediumFilter,
                SeriesGuid = seriesFilter,
                RatingCeiling = ratingCeiling,
                SortByField = sortByField,
                Ascending = ascending,
                All = _all
            };
            Run(delegate
            {
                List<U> all = null;
                int total = 0;
                Exception error = null;
                try
                {
                    if (delayMilliseconds > 0) { Thread.Sleep(delayMilliseconds); }
                    all = FetchPages(offset, count,
                        (o, c) =>
                        {
                            query.Offset = o;
                            query.Count = c;
                            VideoPage page = Browser(b => b.ListVideos(Credentials(), query));
                            return Tuple.Create(page.Items.Cast<U>().ToList(), page.Total);
                        },
                        (percent, items, t) => Raise(() => { ProgressDelegate h = Handlers(ref _onProgress); if (h != null) { h(this, percent, items, t); } }),
                        out total);
                }
                catch (Exception e)
                {
                    error = e;
                }
                PostFetchSelection selection = new PostFetchSelection(selectAfterFetch, (all == null) ? -1 : all.FindIndex(i => i.Guid == selectAfterFetch));
                Complete(() => { CompleteDelegate h = Handlers(ref _onComplete); if (h != null) { h(this, all, total, false, error, selection); } });
            }, raiseOn);
        }

        protected override void NotifyCancelled()
        {
            CompleteDelegate h = Handlers(ref _onComplete);
            if (h != null) { h(this, null, 0, true, null, null); }
        }
    }
}
