using System;
using System.Collections.Generic;

namespace EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.List
{
    /// <summary>
    /// An agent that fetches a list in pages, so that the first items show while the rest arrive.
    /// </summary>
    public abstract class ListVAgent : AgentBase
    {
        protected ListVAgent(DRADEREXServerAddress serverAddress, int pageSize)
            : base(serverAddress)
        {
            PageSize = pageSize;
        }

        /// <summary>Items per request; 0 fetches the whole list in one request.</summary>
        public int PageSize { get; private set; }

        /// <summary>
        /// Fetches count items from offset on (count -1 = to the end) in pages of PageSize. fetch(offset, count)
        /// returns one page with the server's total; onPage gets each page with the percent done and the
        /// total. Returns every item fetched, or what came before the agent was cancelled.
        /// </summary>
        protected List<T> FetchPages<T>(int offset, int count, Func<int, int, Tuple<List<T>, int>> fetch, Action<int, List<T>, int> onPage, out int total)
        {
            List<T> all = new List<T>();
            total = 0;
            while (!IsCancelled)
            {
                int want = (PageSize > 0) ? PageSize : -1;
                if (count >= 0 && (want < 0 || want > count - all.Count)) { want = count - all.Count; }
                Tuple<List<T>, int> page = fetch(offset + all.Count, want);
                total = page.Item2;
                all.AddRange(page.Item1);
                int expected = (count < 0) ? total - offset : Math.Min(count, total - offset);
                onPage((expected <= 0) ? 100 : Math.Min(100, all.Count * 100 / expected), page.Item1, total);
                if (want < 0 || page.Item1.Count < want || all.Count >= expected) { break; }
            }
            return all;
        }
    }
}
