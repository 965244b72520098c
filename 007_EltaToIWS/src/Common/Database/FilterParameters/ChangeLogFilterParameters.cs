/*
 * Holds the criteria for selecting change-log entries, as a data contract. The string criteria
 * start as null rather than empty. The date range starts at DateTime.MinValue to
 * DateTime.MaxValue, the widest range DateTime allows, so a new instance sets no time bound.
 */
using System;

using System.Runtime.Serialization;

namespace EltaTo.IWS.Common.Database.FilterParameters
{
    [DataContract(Name = "ChangeLogFilterParameters", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class ChangeLogFilterParameters
    {

        private String _userId = null;
        [DataMember]
        public String UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private String _action = null;
        [DataMember]
        public String Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private String _tableName = null;
        [DataMember]
        public String TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        private String _fieldName = null;
        [DataMember]
        public String FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        private String _keyword = null;
        [DataMember]
        public String Keyword
        {
            get { return _keyword; }
            set { _keyword = value; }
        }

        /// <summary>
        /// DateTime.MinValue is the lowest value DateTime can hold, so it places no lower bound on
        /// the range.
        /// </summary>
        private DateTime _startDate = DateTime.MinValue;
        [DataMember]
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        private DateTime _endDate = DateTime.MaxValue;
        [DataMember]
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

    }

}
