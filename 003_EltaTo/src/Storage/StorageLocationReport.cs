/*
 * Builds a summary of where a server can write video by adding up the free bytes of every entry
 * flagged for video writing. TotalVideoStorageAvailable returns that sum as a number.
 * DescribeVideo turns the same sum into text such as "1.40* GB on 3 devices". Both public methods
 * pass the current Entries list to static helpers, so each result reflects the list at the time of
 * the call. LicensedStorageExceeded is only stored and serialised; nothing here sets it.
 */
using System;

namespace EltaTo.Storage
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    /// Only the two DataMember properties are serialised; totals and descriptions are recomputed
    /// from Entries on every call.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/draderex/2012", Name = "StorageLocationReport")]
    public class StorageLocationReport
    {
        private List<StorageLocationReportEntry> _entries = new List<StorageLocationReportEntry>();
        private bool _licensedStorageExceeded;

        /// <summary>
        /// Copies the caller's entries into this report's own list, so later adds or removes on the
        /// caller's list don't change the report; the entry objects themselves are shared.
        /// </summary>
        public StorageLocationReport(List<StorageLocationReportEntry> entries)
        {
            if (entries == null)
            {
                throw new ArgumentNullException("entries");
            }

            this.Entries.Clear();

            foreach (StorageLocationReportEntry reportEntry in entries)
            {
                this.Entries.Add(reportEntry);
            }
        }

        public StorageLocationReport()
        {
        }

        [DataMember]
        public List<StorageLocationReportEntry> Entries
        {
            get { return this._entries; }
            // Replaces the list wholesale and accepts null, which the helpers below treat like an
            // empty list.
            set { this._entries = value; }
        }

        [DataMember]
        public bool LicensedStorageExceeded
        {
            get { return this._licensedStorageExceeded; }
            set { this._licensedStorageExceeded = value; }
        }

        public ulong TotalVideoStorageAvailable()
        {
            return TotalVideoStorageAvailable(this.Entries);
        }

        public string DescribeVideo(bool accurate = false)
        {
            return DescribeVideo(this.Entries, accurate);
        }

        /// <summary>
        /// Returns 0 for a null or empty list, or when no entry has WriteVideo set.
        /// </summary>
        private static ulong TotalVideoStorageAvailable(List<StorageLocationReportEntry> entries)
        {
            if (entries == null || entries.Count <= 0)
            {
                return 0;
            }

            ulong bytes = 0;

            foreach (StorageLocationReportEntry entry in entries)
            {
                if (entry.WriteVideo)
                {
                    bytes += entry.BytesAvailable;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Counts only WriteVideo entries, so a list with no video entries still yields "None" at
        /// the second check.
        /// </summary>
        private static string DescribeVideo(List<StorageLocationReportEntry> entries, bool accurate = false)
        {

            if (entries == null ||
                entries.Count <= 0)
            {
                return "None";
            }

            StringBuilder description = new StringBuilder();
        
            ulong totalBytes = 0;
            bool coldStorage = false;
            int storeCount = 0;

            foreach (StorageLocationReportEntry entry in entries)
            {
                if (entry.WriteVideo)
                {
                    // One SMB entry among the video entries stars the whole figure, not just that
                    // device's share.
                    if (entry.Kind == LocationKind.SMB)
                    {
                        coldStorage = true;
                    }
                    
                    totalBytes += entry.BytesAvailable;
                    storeCount++;
                }
            }

            if (storeCount <= 0)
            {
                return "None";
            }

            // Decimal units by default; accurate switches to binary units, so 1,500,000,000 bytes
            // reads "1.50 GB" by default but "1.40 GB" with accurate, because it is divided by
            // 1,073,741,824.
            ulong divisor = 1000;

            if (accurate)
            {
                divisor = 1024;
            }


            // The comparisons are strictly greater, so exactly 1000 bytes with the default divisor
            // falls through to "1000 Bytes". The "0.00" format rounds to two places and uses the
            // current culture's decimal separator.
            if (totalBytes > divisor * divisor * divisor)
            {
                description.Append(((double)totalBytes / (divisor * divisor * divisor)).ToString("0.00"));
                
                if (coldStorage)
                {
                    description.Append("* GB");
                }
                else
                {
                    description.Append(" GB");
                }
            }
            else if (totalBytes > divisor * divisor)
            {
                description.Append(((double)totalBytes / (divisor * divisor)).ToString("0.00"));

                if (coldStorage)
                {
                    description.Append("* MB");
                }
                else
                {
                    description.Append(" MB");
                }
            }
            else if (totalBytes > divisor)
            {
                description.Append(((double)totalBytes / divisor).ToString("0.00"));

                if (coldStorage)
                {
                    description.Append("* KB");
                }
                else
                {
                    description.Append(" KB");
                }
            }
            else
            {
                description.Append(totalBytes.ToString("0"));

                if (coldStorage)
                {
                    description.Append("*");
                }

                description.Append(" Bytes");
            }

            description.Append(" on ");


            // The device count follows " on ", giving for example "on 3 devices".
            if (storeCount <= 0)
            {
                description.Append("NO devices");
            }
            else if (storeCount > 1)
            {
                description.Append(storeCount);
                description.Append(" devices");
            }
            else
            {
                description.Append("1 device");
            }
            
            
            return description.ToString();
        }
    }
}
