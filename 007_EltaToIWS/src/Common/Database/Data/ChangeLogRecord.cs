/*
 * Holds one change-log entry: who changed which field of which record in which table, the action,
 * and the old and new values. It is a data contract with plain properties. The string fields start
 * empty, and the creation time defaults to the local time at construction.
 */
using System;
using System.Runtime.Serialization;

namespace EltaTo.IWS.Common.Database.Data
{

    [DataContract(Name = "ChangeLogRecord", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class ChangeLogRecord
    {

        private long _id = 0;
        [DataMember]
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// DateTime.Now gives local time, taken when the object is built. It is overwritten when a
        /// stored value is assigned.
        /// </summary>
        private DateTime _created = DateTime.Now;
        [DataMember]
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        private String _userId = "";
        [DataMember]
        public String UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private String _tableName = "";
        [DataMember]
        public String TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        private String _recordId = "";
        [DataMember]
        public String RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        private String _fieldName = "";
        [DataMember]
        public String FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        private String _action = "";
        [DataMember]
        public String Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private String _oldValue = "";
        [DataMember]
        public String OldValue
        {
            get { return _oldValue; }
            set { _oldValue = value; }
        }

        private String _newValue = "";
        [DataMember]
        public String NewValue
        {
            get { return _newValue; }
            set { _newValue = value; }
        }

        public override String ToString()
        {
            // Builds a one-line summary without the old and new values: the timestamp, two spaces,
            // the user, the action, then table, record and field joined by slashes. In this custom
            // format, '/' and ':' are placeholders for the current culture's date and time
            // separators, so they may print differently.
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.Append(Created.ToString("yyyy/MM/dd HH:mm:ss"));
            s.Append("  ");
            s.Append(UserId);
            s.Append(" ");
            s.Append(Action);
            s.Append(" ");
            s.Append(TableName);
            s.Append("/");
            s.Append(RecordId);
            s.Append("/");
            s.Append(FieldName);
            return s.ToString();
        }

    }

}
