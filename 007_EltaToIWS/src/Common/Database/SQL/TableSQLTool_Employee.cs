/*
 * Builds PostgreSQL statement text for the employee table. It covers creating the table, indexes
 * and audit triggers, then insert, update, delete, count and select statements, and turning a
 * reader row back into an EmployeeRecord. Ids and last-edited-by values are upper-cased on write,
 * and every lookup compares UPPER("colEmployeeID") with the upper-cased id, so ids match without
 * regard to case. Read depends on the column order written by the private Select. Permissions are
 * stored as a newline-separated list of granted keys.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvotor.Utilities.Database.SQL;
using EltaTo.IWS.Common.Database.Data;

namespace EltaTo.IWS.Common.Database.SQL
{
    public static class TableSQLTool_Employee
    {
        /// <summary>
        /// Every statement wraps the name in double quotes, so PostgreSQL keeps its mixed case
        /// instead of folding it to lower case.
        /// </summary>
        public static string TABLENAME = "tblEmployee";

        public static String Create()
        {

            StringBuilder query = new StringBuilder();

            // Each column line ends with a comma, so the common start phrase is continued by these
            // columns. The primary-key constraint closes the list.
            query.Append(TableSQLTool_Common.Create_StartPhrase_CE(TABLENAME));
            query.Append("  \"colEmployeeID\"       character varying(50)         NOT NULL, ");
            query.Append("  \"colPassword\"         character varying(30)         NOT NULL, ");
            query.Append("  \"colName\"             character varying(100)        NOT NULL   DEFAULT '', ");
            query.Append("  \"colEMail\"            character varying(100)        NOT NULL, ");
            query.Append("  \"colEnabled\"          boolean                       NOT NULL   DEFAULT true, ");
            query.Append("  \"colPermissions\"      character varying(2500)       NOT NULL   DEFAULT '', ");
            query.Append("  \"colValidationLevel\"  integer                       NOT NULL   DEFAULT 0, ");
            query.Append("  \"colNotes\"            text                          NOT NULL   DEFAULT '', ");

            query.Append("  CONSTRAINT \"pkEmployee_ID\" PRIMARY KEY (\"colEmployeeID\") ");
            query.Append(");");
            return query.ToString();

        }

        public static String CreateIndices()
        {

            StringBuilder query = new StringBuilder();

            // Returns the three CREATE INDEX statements joined into one string.
            query.Append(TableSQLTool_Common.Create_Index("idxEmployee_LastEditedOn", TABLENAME, "colLastEditedOn"));
            query.Append(TableSQLTool_Common.Create_Index("idxEmployee_Name", TABLENAME, "colName"));
            query.Append(TableSQLTool_Common.Create_Index("idxEmployee_EMail", TABLENAME, "colEMail"));

            return query.ToString();

        }

        public static String CreateTriggers()
        {

            StringBuilder query = new StringBuilder();

            // Returns one script with the last-edited-on trigger and three AFTER row triggers.
            // Each trigger function is created before the CREATE TRIGGER that calls it, because
            // the trigger needs the function to exist first.
            query.Append(TableSQLTool_Common.CreateTrigger_LastEditedOn(TABLENAME, true));

            // functionName is reassigned before each block, so each trigger points at the function
            // created just before it.
            String functionName = "funcEmployee_OnAfterInsert";
            query.Append("CREATE FUNCTION \"" + functionName + "\"() RETURNS opaque AS $$ ");
            query.Append("BEGIN ");
            query.Append("  IF TG_WHEN = 'AFTER' THEN ");
            query.Append("    IF (TG_OP = 'INSERT') THEN ");
            // On insert, NEW is the inserted row, and its Name is logged as added under the new
            // employee id.
            query.Append(TableSQLTool_ChangeLog.Added("NEW.\"colEmployeeID\"", "Name", "NEW.\"colName\""));
            query.Append("    END IF;");
            query.Append("  END IF;");
            query.Append("  RETURN NULL;");
            query.Append("END; $$ LANGUAGE 'plpgsql';");
            query.Append("CREATE TRIGGER \"trigEmployee_OnAfterInsert\" AFTER INSERT ON \"" + TABLENAME + "\" FOR EACH ROW EXECUTE PROCEDURE \"" + functionName + "\"();");

            functionName = "funcEmployee_OnAfterUpdate";
            query.Append("CREATE FUNCTION \"" + functionName + "\"() RETURNS opaque AS $$ ");
            query.Append("DECLARE ");
            query.Append("  changed BOOLEAN; ");
            query.Append("BEGIN ");
            query.Append("  IF TG_WHEN = 'AFTER' THEN ");
            query.Append("    IF (TG_OP = 'UPDATE') THEN ");
            // changed is declared once in DECLARE and reset to false before the per-field change
            // tests that follow, which all run in the same function body.
            query.Append("      changed = false;");
            query.Append(TableSQLTool_Common.OnAfterUpdateFieldChangeTest("colPassword", "NEW.\"colEmployeeID\""));
            query.Append(TableSQLTool_Common.OnAfterUpdateFieldChangeTest("colName", "NEW.\"colEmployeeID\""));
            query.Append(TableSQLTool_Common.OnAfterUpdateFieldChangeTest("colEMail", "NEW.\"colEmployeeID\""));
            query.Append(TableSQLTool_Common.OnAfterUpdateFieldChangeTest("colEnabled", "NEW.\"colEmployeeID\""));
            query.Append(TableSQLTool_Common.OnAfterUpdateFieldChangeTest("colPermissions", "NEW.\"colEmployeeID\""));
            query.Append(TableSQLTool_Common.OnAfterUpdateFieldChangeTest("colValidationLevel", "NEW.\"colEmployeeID\""));
            query.Append(TableSQLTool_Common.OnAfterUpdateFieldChangeTest("colNotes", "NEW.\"colEmployeeID\""));
            query.Append("    END IF;");
            query.Append("  END IF;");
            query.Append("  RETURN NULL;");
            query.Append("END; $$ LANGUAGE 'plpgsql';");
            query.Append("CREATE TRIGGER \"trigEmployee_OnAfterUpdate\" AFTER UPDATE ON \"" + TABLENAME + "\" FOR EACH ROW EXECUTE PROCEDURE \"" + functionName + "\"();");

            functionName = "funcEmployee_OnAfterDelete";
            query.Append("CREATE FUNCTION \"" + functionName + "\"() RETURNS opaque AS $$ ");
            query.Append("BEGIN ");
            query.Append("  IF TG_WHEN = 'AFTER' THEN ");
            query.Append("    IF (TG_OP = 'DELETE') THEN ");
            // On delete only OLD exists, so the id and name are taken from the removed row.
            query.Append(TableSQLTool_ChangeLog.Deleted("OLD.\"colEmployeeID\"", "Name", "OLD.\"colName\""));
            query.Append("    END IF;");
            query.Append("  END IF;");
            query.Append("  RETURN NULL;");
            query.Append("END; $$ LANGUAGE 'plpgsql';");
            query.Append("CREATE TRIGGER \"trigEmployee_OnAfterDelete\" AFTER DELETE ON \"" + TABLENAME + "\" FOR EACH ROW EXECUTE PROCEDURE \"" + functionName + "\"();");

            return query.ToString();

        }

        public static String Insert(EmployeeRecord employee, String password = null)
        {

            // Throws for a null employee or an empty Id. A null password is replaced by a random
            // one, but an empty string is kept and then throws.
            if (employee == null)
            {
                throw new ArgumentNullException("employee");
            }
            if (String.IsNullOrEmpty(employee.Id))
            {
                throw new ArgumentNullException("employee.Id");
            }
            if (password == null)
            {
                password = TableSQLTool_Common.RandomPassword();
            }
            if (String.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }

            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO \"" + TABLENAME + "\" (");
            query.Append("\"colLastEditedBy\", ");
            query.Append("\"colEmployeeID\", ");
            query.Append("\"colPassword\",  ");
            query.Append("\"colName\", ");
            query.Append("\"colEMail\", ");
            query.Append("\"colEnabled\", ");
            query.Append("\"colPermissions\", ");
            query.Append("\"colValidationLevel\", ");
            query.Append("\"colNotes\" ");
            query.Append(") VALUES (");
            // LastEditedBy and Id are upper-cased to match the UPPER comparisons used in lookups.
            // A null LastEditedBy throws NullReferenceException from ToUpper.
            query.Append(PostgreSQLTool.FormatString(employee.LastEditedBy.ToUpper()) + ", ");
            query.Append(PostgreSQLTool.FormatString(employee.Id.ToUpper()) + ", ");
            query.Append(PostgreSQLTool.FormatString(password) + ", ");
            query.Append(PostgreSQLTool.FormatString(employee.Name) + ", ");
            query.Append(PostgreSQLTool.FormatString(employee.EMail) + ", ");
            query.Append(PostgreSQLTool.FormatBoolean(employee.Enabled) + ", ");
            // Only granted permissions are written, as newline-ended keys. See
            // PermissionsToString.
            query.Append(PostgreSQLTool.FormatString(PermissionsToString(employee.Permissions)) + ", ");
            query.Append(PostgreSQLTool.FormatInt(employee.ValidationLevel) + ", ");
            query.Append(PostgreSQLTool.FormatString(employee.Notes) + ");");

            return query.ToString();

        }

        public static String Update(EmployeeRecord employee)
        {

            if (employee == null)
            {
                throw new ArgumentNullException("employee");
            }
            if (String.IsNullOrEmpty(employee.Id))
            {
                throw new ArgumentNullException("employee.Id");
            }

            StringBuilder query = new StringBuilder();

            // The password and the id are not changed here. Password changes go through
            // Update_Password.
            query.Append("UPDATE \"" + TABLENAME + "\" SET ");
            query.Append("\"colLastEditedBy\" = " + PostgreSQLTool.FormatString(employee.LastEditedBy.ToUpper()));
            query.Append(", \"colName\" = " + PostgreSQLTool.FormatString(employee.Name));
            query.Append(", \"colEMail\" = " + PostgreSQLTool.FormatString(employee.EMail));
            query.Append(", \"colEnabled\" = " + PostgreSQLTool.FormatBoolean(employee.Enabled));
            query.Append(", \"colPermissions\" = " + PostgreSQLTool.FormatString(PermissionsToString(employee.Permissions)));
            query.Append(", \"colValidationLevel\" = " + PostgreSQLTool.FormatInt(employee.ValidationLevel));
            query.Append(", \"colNotes\" = " + PostgreSQLTool.FormatString(employee.Notes));
            query.Append(" WHERE ");
            query.Append("UPPER(\"colEmployeeID\") = " + PostgreSQLTool.FormatString(employee.Id.ToUpper()));
            query.Append(";");

            return query.ToString();

        }

        public static String Update_Password(String employeeId, String password)
        {

            if (String.IsNullOrEmpty(employeeId))
            {
                throw new ArgumentNullException("employeeId");
            }
            if (String.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }

            StringBuilder query = new StringBuilder();

            query.Append("UPDATE \"" + TABLENAME + "\" SET ");
            // Records the employee as their own last editor.
            query.Append("\"colLastEditedBy\" = " + PostgreSQLTool.FormatString(employeeId.ToUpper()) + ", ");
            query.Append("\"colPassword\" = " + PostgreSQLTool.FormatString(password));
            query.Append(" WHERE ");
            query.Append("UPPER(\"colEmployeeID\") = " + PostgreSQLTool.FormatString(employeeId.ToUpper()));
            query.Append(";");

            return query.ToString();

        }

        public static String Update_LastEditedBy(String employeeId, String userId)
        {

            if (String.IsNullOrEmpty(employeeId))
            {
                throw new ArgumentNullException("employeeId");
            }
            if (String.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("userId");
            }

            StringBuilder query = new StringBuilder();

            query.Append("UPDATE \"" + TABLENAME + "\" SET ");
            query.Append("\"colLastEditedBy\" = " + PostgreSQLTool.FormatString(userId.ToUpper()));
            query.Append(" WHERE ");
            query.Append("UPPER(\"colEmployeeID\") = " + PostgreSQLTool.FormatString(employeeId.ToUpper()));
            query.Append(";");

            return query.ToString();

        }

        public static String Select_Count(String whereClause)
        {

            StringBuilder query = new StringBuilder();

            query.Append("SELECT COUNT(*) FROM \"" + TABLENAME + "\"");

            // A null or empty whereClause counts every row. Otherwise the clause is appended
            // exactly as given.
            if (!String.IsNullOrEmpty(whereClause))
            {
                query.Append(" WHERE ");
                query.Append(whereClause);
            }

            return query.ToString();

        }

        private static String Select()
        {

            StringBuilder query = new StringBuilder();

            // Read takes the three leading columns from ordinals 0 to 2 and the seven listed here
            // from ordinals 3 to 9. Keep this list in step with Read. The password column is left
            // out; FetchPassword reads it separately.
            query.Append(TableSQLTool_Common.Select_StartPhrase_CE(null));
            query.Append("\"colEmployeeID\", ");
            query.Append("\"colName\", ");
            query.Append("\"colEMail\", ");
            query.Append("\"colEnabled\", ");
            query.Append("\"colPermissions\", ");
            query.Append("\"colValidationLevel\", ");
            query.Append("\"colNotes\" ");
            query.Append(" FROM \"" + TABLENAME + "\" ");

            return query.ToString();

        }

        public static String Select(String employeeId)
        {

            if (String.IsNullOrEmpty(employeeId))
            {
                throw new ArgumentNullException("employeeId");
            }

            StringBuilder query = new StringBuilder();

            query.Append(Select());
            query.Append(" WHERE ");
            query.Append("UPPER(\"colEmployeeID\") = " + PostgreSQLTool.FormatString(employeeId.ToUpper()) + ";");

            return query.ToString();

        }

        public static String Select_List(int index, int count)
        {

            // A negative index becomes 0, and a count over MAXCOUNT becomes 100. For example,
            // index -5 and count 500 give OFFSET 0 LIMIT 100. Ordering by id keeps the pages
            // consistent between calls.
            if (index < 0)
            {
                index = 0;
            }
            if (count > DBConstants.MAXCOUNT)
            {
                count = DBConstants.MAXCOUNT;
            }

            StringBuilder query = new StringBuilder();

            query.Append(Select());
            query.Append(" ORDER BY \"colEmployeeID\" ");
            query.Append(" OFFSET " + index);
            query.Append(" LIMIT " + count);
            query.Append(";");

            return query.ToString();

        }

        public static String FetchPassword(String employeeId)
        {

            if (String.IsNullOrEmpty(employeeId))
            {
                throw new ArgumentNullException("employeeId");

            }

            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            query.Append("\"colPassword\" ");
            query.Append(" FROM \"" + TABLENAME + "\" ");
            query.Append(" WHERE ");
            // Returns only the password column, for the single employee whose id matches without
            // regard to case.
            query.Append("UPPER(\"colEmployeeID\") = " + PostgreSQLTool.FormatString(employeeId.ToUpper()));
            query.Append(";");

            return query.ToString();

        }

        public static EmployeeRecord Read(System.Data.Common.DbDataReader reader)
        {

            EmployeeRecord employee = new EmployeeRecord();

            // The ordinals follow the column order of the private Select. Permissions are parsed
            // back into a dictionary whose values are all true.
            employee.Created = reader.GetDateTime(0);
            employee.LastEditedOn = reader.GetDateTime(1);
            employee.LastEditedBy = reader.GetString(2);
            employee.Id = reader.GetString(3);
            employee.Name = reader.GetString(4);
            employee.EMail = reader.GetString(5);
            employee.Enabled = reader.GetBoolean(6);
            employee.Permissions = PermissionsFromString(reader.GetString(7));
            employee.ValidationLevel = reader.GetInt32(8);
            employee.Notes = reader.GetString(9);

            return employee;

        }

        private static String Delete(String employeeId)
        {

            if (String.IsNullOrEmpty(employeeId))
            {
                throw new ArgumentNullException("employeeId");
            }

            StringBuilder query = new StringBuilder();

            query.Append("DELETE FROM \"" + TABLENAME + "\" ");
            query.Append(" WHERE ");
            query.Append("UPPER(\"colEmployeeID\") = " + PostgreSQLTool.FormatString(employeeId.ToUpper()));
            query.Append(";");

            return query.ToString();

        }

        public static String Delete(EmployeeRecord employee)
        {

            if (employee == null)
            {
                throw new ArgumentNullException("employee");
            }
            if (String.IsNullOrEmpty(employee.Id))
            {
                throw new ArgumentNullException("employeeId");
            }

            StringBuilder query = new StringBuilder();

            // Returns two statements in one string. The update runs first, so the row carries the
            // deleting user's id before the DELETE removes it. An empty LastEditedBy throws from
            // Update_LastEditedBy.
            query.Append(Update_LastEditedBy(employee.Id, employee.LastEditedBy));
            query.Append(Delete(employee.Id));

            return query.ToString();

        }

        // Set of lines separated from '\n' => easy to manage and search for.
        public static String PermissionsToString(Dictionary<String, Boolean> permissions)
        {
            StringBuilder sb = new StringBuilder();
            // Writes only keys that are non-empty and set to true, each followed by "\n". For
            // example, {"Read":true,"write":false,"":true} gives "Read\n". An empty dictionary
            // gives "".
            foreach (String key in permissions.Keys)
            {
                if (!String.IsNullOrEmpty(key) && permissions[key])
                {
                    sb.Append(key);
                    sb.Append("\n");
                }
            }
            return sb.ToString();
        }

        public static Dictionary<String, Boolean> PermissionsFromString(String permissions)
        {
            Dictionary<String, Boolean> dict = new Dictionary<String, Boolean>();
            // Splits on '\n', lower-cases each line, and skips empty lines, including the empty
            // piece after the trailing newline. It keeps the first of any keys that become
            // duplicates, so "Read\nread\n" gives {"read":true}. Denied permissions come back
            // absent, not false.
            String[] lines = permissions.Split('\n');
            foreach (String l in lines)
            {
                String key = l.ToLower();
                if (!String.IsNullOrEmpty(key))
                {
                    if (!dict.ContainsKey(key))
                    {
                        dict.Add(key, true);
                    }
                }
            }
            return dict;
        }

    }

}
