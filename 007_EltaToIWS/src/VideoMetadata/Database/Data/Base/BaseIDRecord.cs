using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.Media.Video;

namespace EltaTo.IWS.VideoMetadata.Database.Data.Base
{
    /// <summary>Provides the database record of a disc identifier.</summary>
    [DataContract(Name = "BaseIDRecord", Namespace = "http://www.media-catalog.example/draderex/2012")]
    public class BaseIDRecord
    {
        #region Members

        private string _identifier = "";
        private DiscIDKind _kind = DiscIDKind.Unknown;
        private string _privateData = "";

        #endregion

        #region Properties

        [DataMember]
        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = (value == null) ? "" : value.Trim(); }
        }

        [DataMember]
        public DiscIDKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        [DataMember]
        public string PrivateData
        {
            get { return _privateData; }
            set { _privateData = (value == null) ? "" : value; }
        }

        #endregion

        #region Comparers

        private static bool Contains(List<BaseIDRecord> list, BaseIDRecord id)
        {
            return list.Exists(r => r != null && r.Kind == id.Kind && r.Identifier.Equals(id.Identifier, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Scores the source ids against the database ids.</summary>
        /// <returns>-1 if no source id is present in the database ids, 0 if indeterminate (no ids to compare), otherwise the number of source ids present.</returns>
        public static int MatchScore(List<BaseIDRecord> ids, List<BaseIDRecord> dbIds)
        {
            if (ids == null || dbIds == null || ids.Count == 0 || dbIds.Count == 0)
                return 0;

            int count = 0;
            foreach (BaseIDRecord id in ids)
                if (id != null && Contains(dbIds, id))
                    count++;

            return (count > 0) ? count : -1;
        }

        /// <summary>Tests if all the source ids have a match in the database ids.</summary>
        public static bool MatchAll(List<BaseIDRecord> ids, List<BaseIDRecord> dbIds)
        {
            if (ids == null || dbIds == null || ids.Count == 0)
                return false;

            return ids.TrueForAll(id => id != null && Contains(dbIds, id));
        }

        #endregion
    }
}
