using System;

namespace EltaTo.DRADEREX.ClientTools.Agent.Video.Import
{
    /// <summary>
    /// Asks the server to refresh a medium's metadata from the Internet. The calls wait for the server's
    /// answer and throw when it refuses or can't be reached.
    /// </summary>
    public class IwsCredentialAgent : AgentBase
    {
        public IwsCredentialAgent(DRADEREXServerAddress serverAddress)
            : base(serverAddress)
        {
        }

        public void RefreshMedium(Guid mediumGuid)
        {
            Editor(e => e.RefreshMedium(Credentials(), mediumGuid, false));
        }

        /// <summary>Refreshes the medium that holds the program.</summary>
        public void RefreshMediumViaProgram(Guid programGuid)
        {
            Editor(e => e.RefreshMedium(Credentials(), programGuid, true));
        }

        protected override void NotifyCancelled()
        {
        }
    }
}
