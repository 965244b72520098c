using System;

using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.ClientTools.Agent.Video.Browser.Fetch
{
    /// <summary>Fetches one series, medium or program (U = VSeries, VMedium or VProgram) by its Guid.</summary>
    public class FetchVideoAgent<U> : AgentBase where U : MediaItem
    {
        public delegate void CompleteDelegate(object sender, U item, bool cancelled, Exception error);

        private CompleteDelegate _onComplete = null;

        public event CompleteDelegate OnComplete { add { Add(ref _onComplete, value); } remove { Remove(ref _onComplete, value); } }

        public FetchVideoAgent(DRADEREXServerAddress serverAddress)
            : base(serverAddress)
        {
        }

        /// <summary>
        /// OnComplete brings the item, or the error when the server has no such item. wait fetches on the
        /// calling thread and raises OnComplete there before returning.
        /// </summary>
        public void Start(Guid guid, bool wait)
        {
            Run(delegate
            {
                U item = null;
                Exception error = null;
                try
                {
                    item = (U)Browser(b => b.FetchVideo(Credentials(), typeof(U).Name, guid));
                }
                catch (Exception e)
                {
                    error = e;
                }
                Complete(() => { CompleteDelegate h = Handlers(ref _onComplete); if (h != null) { h(this, item, false, error); } });
            }, null, wait);
        }

        protected override void NotifyCancelled()
        {
            CompleteDelegate h = Handlers(ref _onComplete);
            if (h != null) { h(this, null, true, null); }
        }
    }
}
