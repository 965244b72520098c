using System;
using System.Collections.Generic;
using System.Linq;

using EltaTo.DRADEREX.ClientTools.Service;
using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.List
{
    /// <summary>
    /// Lists the names of one kind (categories, genres or participants) that the programs of the library
    /// carry, sorted by name.
    /// </summary>
    public abstract class ListVideoCGPAgent<T> : ListVAgent
    {
        public delegate void ProgressDelegate(object sender, int percent, List<T> items, int total);
        public delegate void CompleteDelegate(object sender, List<T> items, int total, bool cancelled, Exception error);

        private ProgressDelegate _onProgress = null;
        private CompleteDelegate _onComplete = null;

        public event ProgressDelegate OnProgress { add { Add(ref _onProgress, value); } remove { Remove(ref _onProgress, value); } }
        public event CompleteDelegate OnComplete { add { Add(ref _onComplete, value); } remove { Remove(ref _onComplete, value); } }

        private readonly CGPKind _kind;

        protected ListVideoCGPAgent(DRADEREXServerAddress serverAddress, int pageSize, CGPKind kind)
            : base(serverAddress, pageSize)
        {
            _kind = kind;
        }

        /// <summary>The item for a name as the server sends it.</summary>
        protected abstract T ToItem(string name);

        /// <summary>
        /// Fetches count names from offset on (count -1 = all). Only names that hold search and every one of
        /// keywords are passed on (null = any); ignoreCase makes that match case-insensitive. The server keeps
        /// one list of each kind for every participant kind and audience rating, so kind and ratingCeiling
        /// narrow nothing. total is the number of names the server holds.
        /// </summary>
        public void Start(int offset, int count, string search, ParticipantKind kind, AudienceRating ratingCeiling, string[] keywords, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            List<string> terms = (keywords ?? new string[0]).Concat(new[] { search }).Where(t => !string.IsNullOrEmpty(t)).ToList();
            Func<List<string>, List<T>> items = names => names.Where(n => terms.All(t => n.IndexOf(t, comparison) >= 0)).Select(ToItem).ToList();
            Run(delegate
            {
                List<string> all = null;
                int total = 0;
                Exception error = null;
                try
                {
                    all = FetchPages(offset, count,
                        (o, c) => { NamePage page = Browser(b => b.ListNames(Credentials(), _kind, o, c)); return Tuple.Create(page.Names, page.Total); },
                        (percent, names, t) => Raise(() => { ProgressDelegate h = Handlers(ref _onProgress); if (h != null) { h(this, percent, items(names), t); } }),
                        out total);
                }
                catch (Exception e)
                {
                    error = e;
                }
                Complete(() => { CompleteDelegate h = Handlers(ref _onComplete); if (h != null) { h(this, (error == null) ? items(all) : null, total, false, error); } });
            });
        }

        protected override void NotifyCancelled()
        {
            CompleteDelegate h = Handlers(ref _onComplete);
            if (h != null) { h(this, null, 0, true, null); }
        }
    }

    public class ListVCategoryAgent : ListVideoCGPAgent<string>
    {
        public ListVCategoryAgent(DRADEREXServerAddress serverAddress, int pageSize)
            : base(serverAddress, pageSize, CGPKind.Category)
        {
        }

        protected override string ToItem(string name)
        {
            return name;
        }
    }

    public class ListVGenreAgent : ListVideoCGPAgent<string>
    {
        public ListVGenreAgent(DRADEREXServerAddress serverAddress, int pageSize)
            : base(serverAddress, pageSize, CGPKind.Genre)
        {
        }

        protected override string ToItem(string name)
        {
            return name;
        }
    }

    /// <summary>Participants by their encoded names ("Last;Suffix;First;Middle").</summary>
    public class ListVParticipantAgent : ListVideoCGPAgent<Participant>
    {
        public ListVParticipantAgent(DRADEREXServerAddress serverAddress, int pageSize)
            : base(serverAddress, pageSize, CGPKind.Participant)
        {
        }

        protected override Participant ToItem(string name)
        {
            return new Participant(name);
        }
    }
}
