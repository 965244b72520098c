using System;

using EltaTo.Storage;

namespace EltaTo.DRADEREX.ClientTools.Agent.Storage
{
    /// <summary>
    /// The server's storage locations: their report, and the clean-up of the temporary files in them. Both
    /// run in the background; a failure is logged.
    /// </summary>
    public class StorageAgent : AgentBase
    {
        public delegate void ReportAvailableDelegate(object sender, StorageLocationReport report);

        private ReportAvailableDelegate _onReportAvailable = null;

        public event ReportAvailableDelegate OnReportAvailable { add { Add(ref _onReportAvailable, value); } remove { Remove(ref _onReportAvailable, value); } }

        public StorageAgent(DRADEREXServerAddress serverAddress)
            : base(serverAddress)
        {
        }

        /// <summary>Fetches the report of every storage location; OnReportAvailable brings it.</summary>
        public void FetchReport()
        {
            Run(delegate
            {
                StorageLocationReport report = null;
                try
                {
                    report = Storage(s => s.GetStorageReport(Credentials()));
                }
                catch (Exception e)
                {
                    Log("Unable to fetch the storage report (" + e.Message + ")");
                }
                Complete(() => { ReportAvailableDelegate h = Handlers(ref _onReportAvailable); if (h != null && report != null) { h(this, report); } });
            });
        }

        /// <summary>Deletes the temporary files and folders ("$$...") in every storage location.</summary>
        public void CleanAllStorage()
        {
            Run(delegate
            {
                try
                {
                    Storage<object>(s => { s.CleanAllStorage(Credentials()); return null; });
                }
                catch (Exception e)
                {
                    Log("Unable to clean the storage locations (" + e.Message + ")");
                }
                Complete(() => { });
            });
        }

        protected override void NotifyCancelled()
        {
        }
    }
}
