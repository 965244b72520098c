namespace EltaTo.IWS.Common.Database.SQL
{
    using System;
    using System.Data.Common;
    using System.Text;

    using Alvotor.Utilities.Database.SQL;

    using EltaTo.IWS.Common.Database.Data;

    public static class TableSQLTool_ChangeLog
    {
        /// <summary>
        /// Creates the sql to create the sequence of the record IDs.
        /// </summary>
        /// <returns></returns>
        public static string CreateSequence()
        {
            // return
            return "CREATE SEQUENCE \"seqChangeLogID\" CYCLE";
        }

        /// <summary>
        /// Creates the SQL to create the change log table.
        /// </summary>
        /// <returns></returns>
        public static string Create()
        {
            // string builder
            var builder = new StringBuilder();
            builder.Append("CREATE TABLE \"");
            builder.Append(TableSQLTool_ChangeLog.TABLENAME);
            builder.Append("\" (");
            builder.Append("  \"colID\"              bigint                        NOT NULL   DEFAULT nextval('\"seqChangeLogID\"'), ");
            builder.Append("  \"colCreated\"         timestamp without time zone   NOT NULL   DEFAULT now(), ");
            builder.Append("  \"colUserID\"          character varying(50)         NOT NULL, ");
            builder.Append("  \"colTableName\"       character varying(100)        NOT NULL, ");
            builder.Append("  \"colRecordID\"        character varying(100)        NOT NULL, ");
            builder.Append("  \"colFieldName\"       character varying(100)        NOT NULL, ");
            builder.Append("  \"colAction\"          character varying(10)         NOT NULL, ");
            builder.Append("  \"colOldValue\"        text                          DEFAULT '', ");
            builder.Append("  \"colNewValue\"        text                          DEFAULT '', ");
            builder.Append("  CONSTRAINT \"pkChangeLog_ID\" PRIMARY KEY (\"colID\") ");
            builder.Append(");");

            // return
            return builder.ToString();
        }

        /// <summary>
        /// Creates the SQL to create the indices of the change log table.
        /// </summary>
        /// <returns></returns>
        public static string CreateIndices()
        {
            // string builder
            var builder = new StringBuilder();

            // indices
            builder.Append(TableSQLTool_Common.Create_Index("idxChangeLog_Created", TableSQLTool_ChangeLog.TABLENAME, "colCreated"));
            builder.Append(TableSQLTool_Common.Create_Index("idxChangeLog_UserID", TableSQLTool_ChangeLog.TABLENAME, "colUserID"));
            builder.Append(TableSQLTool_Common.Create_Index("idxChangeLog_TableName", TableSQLTool_ChangeLog.TABLENAME, "colTableName"));
            builder.Append(TableSQLTool_Common.Create_Index("idxChangeLog_FieldName", TableSQLTool_ChangeLog.TABLENAME, "colFieldName"));
            builder.Append(TableSQLTool_Common.Create_Index("idxChangeLog_Action", TableSQLTool_ChangeLog.TABLENAME, "colAction"));

            // return the string builder
            return builder.ToString();
        }

        /// <summary>
        /// Returns the SQL for a change log record of an added record.
        /// </summary>
        /// <param name="recordGUID">
        /// NEW.colID or 123-ABC
        /// </param>
        /// <param name="fieldName">
        /// IWSID
        /// </param>
        /// <param name="newValue">
        /// 001-2009
        /// </param>
        public static string Added(string recordGUID, string fieldName, string newValue)
        {
            // the string builder
            var builder = new StringBuilder();
            builder.Append("INSERT INTO \"");
            builder.Append(TABLENAME);
            builder.Append("\" (");
            builder.Append("\"colID\", \"colCreated\", \"colUserID\", \"colTableName\", ");
            builder.Append("\"colRecordID\", \"colFieldName\", \"colAction\", \"colNewValue\" ");
            builder.Append(") VALUES (");
            builder.Append("nextval('\"seqChangeLogID\"'), ");
            builder.Append("NOW(), ");
            builder.Append("NEW.\"colLastEditedBy\", ");
            builder.Append("TG_RELNAME, ");

            // record ID
            if (recordGUID.ToUpper().Contains("NEW."))
            {
                // this is the new data
                builder.Append(recordGUID);
            }
            else
            {
                builder.Append("'");
                builder.Append(recordGUID.Replace("'", "''"));
                builder.Append("'");
            }
            builder.Append(", ");

            // field name
            builder.Append("'");
            builder.Append(fieldName == null ? null : fieldName.Replace("'", "''"));
            builder.Append("', ");

            // 'Added'
            builder.Append("'Added', ");

            // new data
            if (newValue.ToUpper().Contains("NEW."))
            {
                // this is the new data
                builder.Append(newValue);
            }
            else
            {
                builder.Append("'");
                builder.Append(newValue.Replace("'", "''"));
                builder.Append("'");
            }

            // end
            builder.Append(");");

            // return the string
            return builder.ToString();
        }

        /// <summary>
        /// Returns the SQL for a change log record of an edited record.
        /// </summary>
        /// <param name="recordGUID">
        /// OLD.colID or 123-ABC
        /// </param>
        /// <param name="fieldName">
        /// colIWSID
        /// </param>
        /// <param name="oldValue">
        /// 001-2008
        /// </param>
        /// <param name="newValue">
        /// 001-2009
        /// </param>
        public static string Edited(string recordGUID, string fieldName, string oldValue, string newValue)
        {
            // the string builder
            var builder = new StringBuilder();
            builder.Append("INSERT INTO \"");
            builder.Append(TABLENAME);
            builder.Append("\" (");
            builder.Append("\"colID\", \"colCreated\", \"colUserID\", \"colTableName\", \"colRecordID\", ");
            builder.Append("\"colFieldName\", \"colAction\", \"colOldValue\", \"colNewValue\" ");
            builder.Append(") VALUES (");
            builder.Append("nextval('\"seqChangeLogID\"'), ");
            builder.Append("NOW(), ");
            builder.Append("NEW.\"colLastEditedBy\", ");
            builder.Append("TG_RELNAME, ");

            // record ID
            if (recordGUID.ToUpper().Contains("NEW.") || recordGUID.ToUpper().Contains("OLD."))
            {
                // this is from the row data
                builder.Append(recordGUID);
            }
            else
            {
                builder.Append("'");
                builder.Append(recordGUID.Replace("'", "''"));
                builder.Append("'");
            }
            builder.Append(", ");

            // field name
            builder.Append("'");
            builder.Append(fieldName == null ? null : fieldName.Replace("'", "''"));
            builder.Append("', ");

            // 'Edited'
            builder.Append("'Edited', ");

            // old data
            if (oldValue.ToUpper().Contains("OLD."))
            {
                // this is from the old data
                builder.Append(oldValue);
            }
            else
            {
                builder.Append("'");
                builder.Append(oldValue.Replace("'", "''"));
                builder.Append("'");
            }
            builder.Append(", ");

            // new data
            if (newValue.ToUpper().Contains("NEW."))
            {
                // this is from the new data
                builder.Append(newValue);
            }
            else
            {
                builder.Append("'");
                builder.Append(newValue.Replace("'", "''"));
                builder.Append("'");
            }

            // end
            builder.Append(");");

            // return the string
            return builder.ToString();
        }

        /// <summary>
        /// Returns the SQL for a change log record of an deleted record.
        /// </summary>
        /// <param name="recordGUID">
        /// OLD.colID or 123-ABC
        /// </param>
        /// <param name="fieldName">
        /// colIWSID
        /// </param>
        /// <param name="oldValue">
        /// 001-2008
        /// </param>
        public static string Deleted(string recordGUID, string fieldName, string oldValue)
        {
            // the string builder
            var builder = new StringBuilder();
            builder.Append("INSERT INTO \"");
            builder.Append(TABLENAME);
            builder.Append("\" (");
            builder.Append("\"colID\", \"colCreated\", \"colUserID\", \"colTableName\", ");
            builder.Append("\"colRecordID\", \"colFieldName\", \"colAction\", \"colOldValue\" ");
            builder.Append(") VALUES (");
            builder.Append("nextval('\"seqChangeLogID\"'), ");
            builder.Append("NOW(), ");
            builder.Append("OLD.\"colLastEditedBy\", ");
            builder.Append("TG_RELNAME, ");

            // record ID
            if (recordGUID.ToUpper().Contains("OLD."))
            {
                // this is the old data
                builder.Append(recordGUID);
            }
            else
            {
                builder.Append("'");
                builder.Append(recordGUID.Replace("'", "''"));
                builder.Append("'");
            }
            builder.Append(", ");

            // field name
            builder.Append("'");
            builder.Append(fieldName == null ? null : fieldName.Replace("'", "''"));
            builder.Append("', ");

            // 'Deleted'
            builder.Append("'Deleted', ");

            // old data
            if (oldValue.ToUpper().Contains("OLD."))
            {
                // this is from the old data
                builder.Append(oldValue);
            }
            else
            {
                builder.Append("'");
                builder.Append(oldValue.Replace("'", "''"));
                builder.Append("'");
            }

            // end
            builder.Append(");");

            // return the string
            return builder.ToString();
        }

        /// <summary>
        /// Creates the SQL to select the total number of changelog records.
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        public static string Select_Count(string whereClause)
        {
            // the string builder
            var builder = new StringBuilder();

            // the string
            builder.Append("SELECT COUNT(*) FROM \"");
            builder.Append(TABLENAME);
            builder.Append("\" ");

            // where clause
            if (!String.IsNullOrEmpty(whereClause))
            {
                builder.Append(" WHERE ");
                builder.Append(whereClause);
            }

            // return the string
            return builder.ToString();
        }

        /// <summary>
        /// This does not end the phrase with a comma.
        /// </summary>
        /// <returns></returns>
        private static string Select()
        {
            // the string
            var builder = new StringBuilder();
            builder.Append("SELECT ");
            builder.Append("\"colID\", ");
            builder.Append("\"colCreated\", ");
            builder.Append("\"colUserID\", ");
            builder.Append("\"colTableName\", ");
            builder.Append("\"colRecordID\", ");
            builder.Append("\"colFieldName\", ");
            builder.Append("\"colAction\", ");
            builder.Append("\"colOldValue\", ");
            builder.Append("\"colNewValue\" ");
            builder.Append(" FROM \"");
            builder.Append(TABLENAME);
            builder.Append("\" ");

            // return the string
            return builder.ToString();
        }

        /// <summary>
        /// Creates the SQL to select specific changelog record by where clause.
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        public static string Select(string whereClause)
        {
            // the string builder
            var builder = new StringBuilder();

            // phrase
            builder.Append(Select());

            // where clause
            if (!string.IsNullOrEmpty(whereClause))
            {
                builder.Append(" WHERE ");
                builder.Append(whereClause);
            }

            // return
            return builder.ToString();
        }

        /// <summary>
        /// Creates the SQL to select the changelog records.
        /// </summary>
        /// <param name="index">start offset</param>
        /// <param name="count">maximum count</param>
        /// <param name="whereClause"></param>
        public static string Select_List(int index, int count, string whereClause)
        {
            if (index < 0)
            {
                index = 0;
            }
            if (count > DBConstants.MAXCOUNT)
            {
                count = DBConstants.MAXCOUNT;
            }

            // string builder
            var builder = new StringBuilder();

            // the string
            builder.Append(Select());

            // where clause
            if (!String.IsNullOrEmpty(whereClause))
            {
                builder.Append(" WHERE ");
                builder.Append(whereClause);
            }

            // order, offset, limit
            builder.Append(" ORDER BY \"colCreated\" DESC, \"colID\" DESC ");
            builder.Append(" OFFSET ");
            builder.Append(index);
            builder.Append(" LIMIT ");
            builder.Append(count);
            builder.Append(";");

            // return the string
            return builder.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semi-colon), for when querying by the ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string Where_Id(long id)
        {
            var builder = new StringBuilder();
            builder.Append(" (\"colID\" = ");
            builder.Append(PostgreSQLTool.FormatLong(id));
            builder.Append(") ");
            return builder.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semicolon).
        /// </summary>
        /// <param name="userId">user ID (can be null to ignore)</param>
        /// <param name="action">Added, Edited or Deleted (can be null to ignore)</param>
        /// <param name="tableName">which table (can be null to ignore)</param>
        /// <param name="fieldName">which field (can be null to ignore)</param>
        /// <param name="keyword"></param>
        /// <param name="startDate">start date</param>
        /// <param name="endDate">end date</param>
        public static string Where_Uber(
            string userId,
            string action,
            string tableName,
            string fieldName,
            string keyword,
            DateTime startDate,
            DateTime endDate)
        {
            var where = new QueryTool_WhereClauseBuilder();

            // user ID
            if (!string.IsNullOrEmpty(userId))
            {
                where.Add(TableSQLTool_ChangeLog.Where_UserId(userId), QueryTool_WhereClauseBuilder.Operator.AND);
            }

            // action
            if (!string.IsNullOrEmpty(action))
            {
                where.Add(TableSQLTool_ChangeLog.Where_Action(action), QueryTool_WhereClauseBuilder.Operator.AND);
            }

            // table
            if (!string.IsNullOrEmpty(tableName))
            {
                where.Add(TableSQLTool_ChangeLog.Where_TableName(tableName), QueryTool_WhereClauseBuilder.Operator.AND);
            }

            // field
            if (!string.IsNullOrEmpty(fieldName))
            {
                where.Add(TableSQLTool_ChangeLog.Where_FieldName(fieldName), QueryTool_WhereClauseBuilder.Operator.AND);
            }

            // keyword
            if (!string.IsNullOrEmpty(keyword))
            {
                where.Add(TableSQLTool_ChangeLog.Where_Keyword(keyword), QueryTool_WhereClauseBuilder.Operator.AND);
            }

            // created date
            where.Add(TableSQLTool_ChangeLog.Where_CreatedRange(startDate, endDate), QueryTool_WhereClauseBuilder.Operator.AND);

            // return the string
            return where.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semicolon).
        /// </summary>
        /// <param name="userId">user ID</param>
        public static string Where_UserId(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("userId");
            }

            // the string builder
            var builder = new StringBuilder();
            builder.Append(" (UPPER(\"colUserID\") = ");
            builder.Append(PostgreSQLTool.FormatString(userId.ToUpper()));
            builder.Append(") ");

            // return the where phrase
            return builder.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semicolon).
        /// </summary>
        /// <param name="action">Added, Edited or Deleted</param>
        public static string Where_Action(string action)
        {
            if (string.IsNullOrEmpty(action))
            {
                throw new ArgumentNullException("action");
            }

            // the string builder
            var builder = new StringBuilder();
            builder.Append(" (UPPER(\"colAction\") = ");
            builder.Append(PostgreSQLTool.FormatString(action.ToUpper()));
            builder.Append(") ");

            // return the where phrase
            return builder.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semicolon).
        /// </summary>
        /// <param name="tableName">table's name</param>
        public static string Where_TableName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }

            // the string builder
            var builder = new StringBuilder();
            builder.Append(" (UPPER(\"colTableName\") = ");
            builder.Append(PostgreSQLTool.FormatString(tableName.ToUpper()));
            builder.Append(") ");

            // return the where phrase
            return builder.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semicolon).
        /// </summary>
        /// <param name="fieldName">field's name</param>
        public static string Where_FieldName(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }

            // the string builder
            var builder = new StringBuilder();
            builder.Append(" (UPPER(\"colFieldName\") = ");
            builder.Append(PostgreSQLTool.FormatString(fieldName.ToUpper()));
            builder.Append(") ");

            // return the where phrase
            return builder.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semicolon).
        /// </summary>
        /// <param name="keyword">a keyword</param>
        public static string Where_Keyword(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return null;
            }

            // the string builder
            var builder = new StringBuilder();
            builder.Append(" (");
            builder.Append(" (\"colOldValue\" ILIKE ");
            builder.Append(PostgreSQLTool.FormatString("%" + keyword + "%"));
            builder.Append(") ");
            builder.Append(" OR ");
            builder.Append(" (\"colNewValue\" ILIKE ");
            builder.Append(PostgreSQLTool.FormatString("%" + keyword + "%"));
            builder.Append(") ");
            builder.Append(") ");

            // return the where phrase
            return builder.ToString();
        }

        /// <summary>
        /// Creates the where phrase (does not end with a semicolon).
        /// </summary>
        /// <param name="startDate">start date</param>
        /// <param name="endDate">end date</param>
        public static string Where_CreatedRange(DateTime startDate, DateTime endDate)
        {
            // the string builder
            var builder = new StringBuilder();
            builder.Append(" (");
            builder.Append(" (\"colCreated\" >= ");
            builder.Append(PostgreSQLTool.FormatDateTime(startDate));
            builder.Append(") ");
            builder.Append(" AND ");
            builder.Append(" (\"colCreated\" <= ");
            builder.Append(PostgreSQLTool.FormatDateTime(endDate));
            builder.Append(") ");
            builder.Append(") ");

            // return the where phrase
            return builder.ToString();
        }

        /// <summary>
        /// Reads the changelog record.
        /// </summary>
        /// <param name="reader"></param>
        public static ChangeLogRecord Read(DbDataReader reader)
        {
            var model = new ChangeLogRecord();

            model.Id = reader.GetInt64(0);
            model.Created = reader.GetDateTime(1);
            model.UserId = reader.GetString(2);
            model.TableName = reader.GetString(3);
            model.RecordId = reader.GetString(4);
            model.FieldName = reader.GetString(5);
            model.Action = reader.GetString(6);

            if (!reader.IsDBNull(7))
            {
                model.OldValue = reader.GetString(7);
            }
            if (!reader.IsDBNull(8))
            {
                model.NewValue = reader.GetString(8);
            }

            // return
            return model;
        }

        /// <summary>
        /// Returns the SQL for deleting the records matching the where clause.
        /// </summary>
        /// <param name="whereClause"></param>
        public static string Delete(string whereClause)
        {
            // string builder
            var builder = new StringBuilder();
            builder.Append("DELETE FROM \"");
            builder.Append(TABLENAME);
            builder.Append("\" ");

            // check the where clause
            if (!String.IsNullOrEmpty(whereClause))
            {
                builder.Append(" WHERE ");
                builder.Append(whereClause);
            }

            // return
            return builder.ToString();
        }

        /// <summary>
        /// The database table's name.
        /// </summary>
        public static string TABLENAME = "tblChangeLog";
    }
}
