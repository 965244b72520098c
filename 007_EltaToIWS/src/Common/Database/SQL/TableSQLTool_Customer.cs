/*
 * Builds PostgreSQL statement text for the customer table and maps result rows back to
 * CustomerRecord objects; nothing here executes SQL, so callers run the returned strings. Create,
 * CreateIndices and CreateTriggers produce the schema, taking shared pieces from
 * TableSQLTool_Common and change-log statements from TableSQLTool_ChangeLog. Insert, the Update
 * variants and Delete embed record values through PostgreSQLTool formatting. Every lookup by ID
 * compares UPPER(colCustomerID) with an upper-cased ID, so IDs match case-insensitively.
 * Select_List and Select_Count accept a WHERE fragment such as Where_Keyword returns, and Read
 * depends on the column order of the private Select. Services travel as text through
 * ServicesToString and ServicesFromString.
 */
namespace EltaTo.IWS.Common.Database.SQL
{
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Globalization;
using Alvotor.Utilities.Database.SQL;
using EltaTo.IWS.Common.Database.Data;

	public static class TableSQLTool_Customer
	{
		/// <summary>
		/// Table name spliced into every statement below inside double quotes, so it is used as a
		/// case-sensitive quoted identifier.
		/// </summary>
		public static string TABLENAME = "tblCustomer";

		// TABLE & INDICES OPERATIONS ______________________________________

		public static string Create ()
		{
			// The column list continues the opening phrase from TableSQLTool_Common, and each
			// column ends in ", " so the primary key constraint can follow as the last entry.
			StringBuilder sb = new StringBuilder ();
			sb.Append (TableSQLTool_Common.Create_StartPhrase_CE (TABLENAME));
			sb.Append ("  \"colCustomerID\" character varying(50)    NOT NULL, ");
			sb.Append ("  \"colPassword\"   character varying(30)    NOT NULL, ");
			sb.Append ("  \"colEMail\"      character varying(100)   NOT NULL, ");
			// Every column is NOT NULL, and the text columns default to an empty string. Read
			// relies on this, since GetString and GetBoolean are called with no DBNull check.
			sb.Append ("  \"colActive\"     boolean                  NOT NULL   DEFAULT true, ");
			sb.Append ("  \"colEnabled\"    boolean                  NOT NULL   DEFAULT true, ");
			sb.Append ("  \"colVerified\"   boolean                  NOT NULL   DEFAULT false, ");
			sb.Append ("  \"colNamePrefix\"  character varying(10)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colNameFirst\"   character varying(30)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colNameLast\"    character varying(30)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colNameSuffix\"  character varying(10)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colAddress1\"    character varying(50)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colAddress2\"    character varying(50)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colCity\"        character varying(30)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colState\"       character varying(30)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colZip\"         character varying(20)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colCountry\"     character varying(20)   NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colServices\"    character varying(2500) NOT NULL   DEFAULT '', ");
			sb.Append ("  \"colNotes\"       text                    NOT NULL   DEFAULT '', ");
			// The key is on the raw colCustomerID value. Insert upper-cases IDs before storing
			// them, so two IDs differing only in case cannot both be inserted through Insert.
			sb.Append ("  CONSTRAINT \"pkCustomerID\" PRIMARY KEY (\"colCustomerID\")");
			sb.Append (");");
			return sb.ToString ();
		}

		public static string CreateIndices ()
		{
			// Returns three index statements concatenated into one string, in the form
			// TableSQLTool_Common.Create_Index produces.
			StringBuilder sb = new StringBuilder ();
			// colLastEditedOn is not in Create's own column list, so this index depends on the
			// column coming from the opening phrase Create uses.
			sb.Append (TableSQLTool_Common.Create_Index ("idxCustomer_LastEditedOn",
				TABLENAME, "colLastEditedOn"));
			sb.Append (TableSQLTool_Common.Create_Index ("idxCustomer_NameLast",
				TABLENAME, "colNameLast"));
			sb.Append (TableSQLTool_Common.Create_Index ("idxCustomer_EMail",
				TABLENAME, "colEMail"));
			return sb.ToString ();
		}

		public static string CreateTriggers ()
		{
			// Builds one function and one trigger per operation: insert, update and delete. Each
			// CREATE FUNCTION comes before the CREATE TRIGGER that names it, because a trigger can
			// only refer to a function that already exists.
			StringBuilder sb = new StringBuilder ();
			// The LastEditedOn trigger from TableSQLTool_Common comes first, ahead of the three
			// change-log triggers built below.
			sb.Append (TableSQLTool_Common.CreateTrigger_LastEditedOn (TABLENAME, true));
			
			// INSERT
			
			string funcName = "funcCustomer_OnAfterInsert";
			sb.Append ("CREATE FUNCTION \"");
			sb.Append (funcName);
			sb.Append ("\"() RETURNS opaque AS $$ ");
			sb.Append ("BEGIN ");
			// The TG_WHEN and TG_OP checks guard the body even though the trigger is declared
			// AFTER INSERT only.
			sb.Append ("  IF TG_WHEN = 'AFTER' THEN ");
			sb.Append ("    IF (TG_OP = 'INSERT') THEN ");
			// Logs the new row's ID together with its last name under the label NameLast, by way
			// of TableSQLTool_ChangeLog.Added.
			sb.Append (TableSQLTool_ChangeLog.Added ("NEW.\"colCustomerID\"",
				"NameLast", "NEW.\"colNameLast\""));
			sb.Append ("    END IF;");
			sb.Append ("  END IF;");
			// PostgreSQL ignores the return value of a row-level AFTER trigger, so NULL is enough
			// here.
			sb.Append ("  RETURN NULL;");
			sb.Append ("END; $$ LANGUAGE 'plpgsql';");
			sb.Append ("CREATE TRIGGER \"trigCustomer_OnAfterInsert\" AFTER INSERT ON \"");
			sb.Append (TABLENAME);
			sb.Append ("\" FOR EACH ROW EXECUTE PROCEDURE \"");
			sb.Append (funcName);
			sb.Append ("\"();");
			
			// UPDATE
			
			funcName = "funcCustomer_OnAfterUpdate";
			sb.Append ("CREATE FUNCTION \"");
			sb.Append (funcName);
			sb.Append ("\"() RETURNS opaque AS $$ ");

			// changed is a PL/pgSQL variable that exists only inside this function. It is reset to
			// false on every updated row before the per-column tests appended below run.
			sb.Append ("DECLARE ");
			sb.Append ("  changed BOOLEAN; ");

			sb.Append ("BEGIN ");
			sb.Append ("  IF TG_WHEN = 'AFTER' THEN ");
			sb.Append ("    IF (TG_OP = 'UPDATE') THEN ");
			sb.Append ("      changed = false;");
			// One test is appended per data column, each keyed by the new row's ID.
			// colLastEditedBy and the created/edited timestamps get no test. A column added to
			// Create needs a matching line here to be covered.
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colPassword",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colEMail",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colActive",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colEnabled",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colVerified",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colNamePrefix",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colNameFirst",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colNameLast",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colNameSuffix",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colAddress1",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colAddress2",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colCity",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colState",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colZip",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colCountry",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colServices",
				"NEW.\"colCustomerID\""));
			sb.Append (TableSQLTool_Common.OnAfterUpdateFieldChangeTest ("colNotes",
				"NEW.\"colCustomerID\""));
			sb.Append ("    END IF;");
			sb.Append ("  END IF;");
			sb.Append ("  RETURN NULL;");
			sb.Append ("END; $$ LANGUAGE 'plpgsql';");
			sb.Append ("CREATE TRIGGER \"trigCustomer_OnAfterUpdate\" AFTER UPDATE ON \"");
			sb.Append (TABLENAME);
			sb.Append ("\" FOR EACH ROW EXECUTE PROCEDURE \"");
			sb.Append (funcName);
			sb.Append ("\"();");
			
			// DELETE
			
			funcName = "funcCustomer_OnAfterDelete";
			sb.Append ("CREATE FUNCTION \"");
			sb.Append (funcName);
			sb.Append ("\"() RETURNS opaque AS $$ ");
			sb.Append ("BEGIN ");
			sb.Append ("  IF TG_WHEN = 'AFTER' THEN ");
			sb.Append ("    IF (TG_OP = 'DELETE') THEN ");
			// The delete trigger can only see OLD, so the ID and last name come from the row as it
			// was just before removal.
			sb.Append (TableSQLTool_ChangeLog.Deleted ("OLD.\"colCustomerID\"",
				"NameLast", "OLD.\"colNameLast\""));
			sb.Append ("    END IF;");
			sb.Append ("  END IF;");
			sb.Append ("  RETURN NULL;");
			sb.Append ("END; $$ LANGUAGE 'plpgsql';");
			sb.Append ("CREATE TRIGGER \"trigCustomer_OnAfterDelete\" AFTER DELETE ON \"");
			sb.Append (TABLENAME);
			sb.Append ("\" FOR EACH ROW EXECUTE PROCEDURE \"");
			sb.Append (funcName);
			sb.Append ("\"();");
			
			return sb.ToString ();
		}

		// INSERT/UPDATE/DELETE ____________________________________________

		public static string Insert (CustomerRecord customer,
			string password = null)
		{
			// A null password is replaced with a generated one before validation. An explicitly
			// empty password is not replaced, so it reaches the check below and throws.
			if (customer == null) {
				throw new ArgumentNullException("customer");
			}
			if (password == null) {
				password = TableSQLTool_Common.RandomPassword ();
			}
			if (String.IsNullOrEmpty (customer.Id)) {
				throw new ArgumentNullException("customer.Id");
			}
			if (String.IsNullOrEmpty (password)) {
				throw new ArgumentNullException("password");
			}

			StringBuilder sb = new StringBuilder ();
			sb.Append ("INSERT INTO \"");
			sb.Append (TABLENAME);
			sb.Append ("\" (");
			sb.Append ("\"colLastEditedBy\", \"colCustomerID\", \"colPassword\", ");
			sb.Append ("\"colEMail\", \"colActive\", \"colEnabled\", \"colVerified\", ");
			sb.Append ("\"colNamePrefix\", \"colNameFirst\", \"colNameLast\", \"colNameSuffix\", ");
			sb.Append ("\"colAddress1\", \"colAddress2\", \"colCity\", \"colState\", \"colZip\", \"colCountry\", ");
			sb.Append ("\"colServices\", \"colNotes\" ");
			sb.Append (") VALUES (");
			// The editor and the ID are stored upper-cased, which keeps them consistent with the
			// UPPER comparisons in every lookup. LastEditedBy must be non-null, or ToUpper throws.
			sb.Append (PostgreSQLTool.FormatString (customer.LastEditedBy.ToUpper ()));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.Id.ToUpper ()));
			sb.Append (", ");
			// colPassword, colEMail and colCustomerID have no column defaults, so every Insert
			// must supply them. Created and LastEditedOn are left to the table.
			sb.Append (PostgreSQLTool.FormatString (password));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.EMail));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatBoolean (customer.Active));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatBoolean (customer.Enabled));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatBoolean (customer.Verified));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.NamePrefix));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.NameFirst));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.NameLast));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.NameSuffix));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.Address1));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.Address2));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.City));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.State));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.Zip));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.Country));
			sb.Append (", ");
			// Services are flattened to newline-separated name=date text before quoting; see
			// ServicesToString.
			sb.Append (PostgreSQLTool.FormatString (ServicesToString (customer.Services)));
			sb.Append (", ");
			sb.Append (PostgreSQLTool.FormatString (customer.Notes));
			sb.Append (");");
			return sb.ToString ();
		}

		public static string Update (CustomerRecord customer)
		{
			if (customer == null) {
				throw new ArgumentNullException("customer");
			}
			if (String.IsNullOrEmpty (customer.Id)) {
				throw new ArgumentNullException("customer.Id");
			}

			// Rewrites every editable column from the record. colPassword and colCustomerID are
			// left out: the password changes only through Update_Password, and the ID is only used
			// to find the row.
			StringBuilder sb = new StringBuilder ();
			sb.Append ("UPDATE \"");
			sb.Append (TABLENAME);
			sb.Append ("\" SET ");
			sb.Append ("\"colLastEditedBy\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.LastEditedBy.ToUpper ()));
			sb.Append (", \"colEMail\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.EMail));
			sb.Append (", \"colActive\" = ");
			sb.Append (PostgreSQLTool.FormatBoolean (customer.Active));
			sb.Append (", \"colEnabled\" = ");
			sb.Append (PostgreSQLTool.FormatBoolean (customer.Enabled));
			sb.Append (", \"colVerified\" = ");
			sb.Append (PostgreSQLTool.FormatBoolean (customer.Verified));
			sb.Append (", \"colNamePrefix\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.NamePrefix));
			sb.Append (", \"colNameFirst\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.NameFirst));
			sb.Append (", \"colNameLast\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.NameLast));
			sb.Append (", \"colNameSuffix\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.NameSuffix));
			sb.Append (", \"colAddress1\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.Address1));
			sb.Append (", \"colAddress2\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.Address2));
			sb.Append (", \"colCity\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.City));
			sb.Append (", \"colState\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.State));
			sb.Append (", \"colZip\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.Zip));
			sb.Append (", \"colCountry\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.Country));
			sb.Append (", \"colServices\" = ");
			sb.Append (PostgreSQLTool.FormatString (ServicesToString (customer.Services)));
			sb.Append (", \"colNotes\" = ");
			sb.Append (PostgreSQLTool.FormatString (customer.Notes));
			sb.Append (" WHERE ");
			// Upper-casing both sides means "abc" finds a row stored as "ABC".
			sb.Append ("UPPER(\"colCustomerID\") = ");
			sb.Append (PostgreSQLTool.FormatString (customer.Id.ToUpper ()));
			sb.Append (";");
			return sb.ToString ();
		}

		public static string Update_Password (string customerId,
			string password)
		{
			if (String.IsNullOrEmpty (customerId)) {
				throw new ArgumentNullException("customerId");
			}
			if (String.IsNullOrEmpty (password)) {
				throw new ArgumentNullException("password");
			}

			// The customer's own ID is recorded as the editor, so a password change shows the
			// customer as the last editor.
			StringBuilder sb = new StringBuilder ();
			sb.Append ("UPDATE \"");
			sb.Append (TABLENAME);
			sb.Append ("\" SET ");
			sb.Append ("\"colLastEditedBy\" = ");
			sb.Append (PostgreSQLTool.FormatString (customerId.ToUpper ()));
			sb.Append (", \"colPassword\" = ");
			sb.Append (PostgreSQLTool.FormatString (password));
			sb.Append (" WHERE ");
			sb.Append ("UPPER(\"colCustomerID\") = ");
			sb.Append (PostgreSQLTool.FormatString (customerId.ToUpper ()));
			sb.Append (";");
			return sb.ToString ();
		}

		public static string Update_LastEditedBy (string customerId,
			string userId)
		{
			if (String.IsNullOrEmpty (customerId)) {
				throw new ArgumentNullException("customerId");
			}
			if (String.IsNullOrEmpty (userId)) {
				throw new ArgumentNullException("userId");
			}

			// Only touches colLastEditedBy. Delete(CustomerRecord) uses it to stamp the editor on
			// a row just before removing it.
			StringBuilder sb = new StringBuilder ();
			sb.Append ("UPDATE \"");
			sb.Append (TABLENAME);
			sb.Append ("\" SET ");
			sb.Append ("\"colLastEditedBy\" = ");
			sb.Append (PostgreSQLTool.FormatString (userId.ToUpper ()));
			sb.Append (" WHERE ");
			sb.Append ("UPPER(\"colCustomerID\") = ");
			sb.Append (PostgreSQLTool.FormatString (customerId.ToUpper ()));
			sb.Append (";");
			return sb.ToString ();
		}

		// SELECT __________________________________________________________

		public static string Select_Count (string whereClause)
		{
			// An empty or null whereClause counts every row. The clause is appended as given, so
			// it must already be valid SQL, such as a Where_Keyword result.
			StringBuilder sb = new StringBuilder ();
			sb.Append ("SELECT COUNT(*) FROM \"");
			sb.Append (TABLENAME);
			sb.Append ("\"");
			if (!String.IsNullOrEmpty (whereClause)) {
				sb.Append (" WHERE ");
				sb.Append (whereClause);
			}
			return sb.ToString ();
		}

		/// <summary>
		/// Shared column list for Select(customerId) and Select_List. colCustomerID must land at
		/// reader ordinal 3, because Read takes ordinals 0 to 2 from the opening phrase. Any change
		/// here must be mirrored in Read. colPassword is left out on purpose and is read only
		/// through FetchPassword.
		/// </summary>
		static string Select ()
		{
			StringBuilder sb = new StringBuilder ();
			sb.Append (TableSQLTool_Common.Select_StartPhrase_CE (null));
			sb.Append ("\"colCustomerID\", ");
			sb.Append ("\"colEMail\", ");
			sb.Append ("\"colActive\", ");
			sb.Append ("\"colEnabled\", ");
			sb.Append ("\"colVerified\", ");
			sb.Append ("\"colNamePrefix\", ");
			sb.Append ("\"colNameFirst\", ");
			sb.Append ("\"colNameLast\", ");
			sb.Append ("\"colNameSuffix\", ");
			sb.Append ("\"colAddress1\", ");
			sb.Append ("\"colAddress2\", ");
			sb.Append ("\"colCity\", ");
			sb.Append ("\"colState\", ");
			sb.Append ("\"colZip\", ");
			sb.Append ("\"colCountry\", ");
			sb.Append ("\"colServices\", ");
			sb.Append ("\"colNotes\" ");
			sb.Append (" FROM \"");
			sb.Append (TABLENAME);
			sb.Append ("\" ");
			return sb.ToString ();
		}

		public static string Select (string customerId)
		{
			if (String.IsNullOrEmpty (customerId)) {
				throw new ArgumentNullException("customerId");
			}

			// Returns at most one row, because stored IDs are upper-cased and the key is unique.
			StringBuilder sb = new StringBuilder ();
			sb.Append (Select ());
			sb.Append (" WHERE ");
			sb.Append ("UPPER(\"colCustomerID\") = ");
			sb.Append (PostgreSQLTool.FormatString (customerId.ToUpper ()));
			sb.Append (";");
			return sb.ToString ();
		}

		public static string Select_List (int index, int count,
			string whereClause)
		{
			// Negative offsets are raised to 0. Counts above DBConstants.MAXCOUNT are lowered to
			// it, which bounds a single page.
			if (index < 0) {
				index = 0;
			}
			if (count > DBConstants.MAXCOUNT) {
				count = DBConstants.MAXCOUNT;
			}

			StringBuilder sb = new StringBuilder ();
			sb.Append (Select ());
			if (!String.IsNullOrEmpty (whereClause)) {
				sb.Append (" WHERE ");
				sb.Append (whereClause);
			}
			// Ordering by ID keeps the pages stable. For example, index 20 and count 10 produce
			// OFFSET 20 LIMIT 10, which is the 21st to 30th customer in ID order.
			sb.Append (" ORDER BY \"colCustomerID\" ");
			sb.Append (" OFFSET ");
			sb.Append (index);
			sb.Append (" LIMIT ");
			sb.Append (count);
			sb.Append (";");
			return sb.ToString ();
		}

		// WHERE ___________________________________________________________

		public static string Where_Keyword (string keyword)
		{
			// Returning null for an empty keyword lets callers pass the result straight to
			// Select_List or Select_Count. Both of them skip the WHERE clause when the fragment is
			// null or empty.
			if (String.IsNullOrEmpty (keyword)) {
				return null;
			}

			StringBuilder sb = new StringBuilder ();
			// The whole OR chain is wrapped in outer parentheses, so the fragment can be combined
			// with other conditions using AND without changing its meaning.
			sb.Append (" (");
			// ILIKE with the keyword wrapped in % matches a substring in any case. For example,
			// "smi" becomes '%smi%' and matches "Smith". Eleven columns are searched; the name
			// prefix, name suffix, services and password are not.
			sb.Append (" (\"colCustomerID\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colEMail\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colNameFirst\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colNameLast\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colAddress1\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colAddress2\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colCity\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colState\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colZip\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colCountry\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (" OR ");
			sb.Append (" (\"colNotes\" ILIKE ");
			sb.Append (PostgreSQLTool.FormatString ("%" + keyword + "%"));
			sb.Append (") ");
			sb.Append (") ");
			return sb.ToString ();
		}

		// UTILITIES _______________________________________________________

		public static string FetchPassword (string customerId)
		{
			if (String.IsNullOrEmpty (customerId)) {
				throw new ArgumentNullException("customerId");
			}

			// Returns only the stored password for one customer, matched case-insensitively on the
			// ID. This is the only statement here that reads colPassword.
			StringBuilder sb = new StringBuilder ();
			sb.Append ("SELECT ");
			sb.Append ("\"colPassword\" ");
			sb.Append (" FROM \"");
			sb.Append (TABLENAME);
			sb.Append ("\" ");
			sb.Append (" WHERE ");
			sb.Append ("UPPER(\"colCustomerID\") = ");
			sb.Append (PostgreSQLTool.FormatString (customerId.ToUpper ()));
			sb.Append (";");
			return sb.ToString ();
		}

		// READER___________________________________________________________

		public static CustomerRecord Read (DbDataReader reader)
		{
			// Reads by position, so the reader must come from a statement built by Select.
			// Ordinals 0 to 2 are the created time, the last-edit time and the editor; ordinals 3
			// to 19 follow Select's column list in order.
			CustomerRecord customer = new CustomerRecord ();
			customer.Created = reader.GetDateTime (0); // Created
			customer.LastEditedOn = reader.GetDateTime (1); // LastEditedOn
			customer.LastEditedBy = reader.GetString (2); // LastEditedBy
			customer.Id = reader.GetString (3); // customerId
			customer.EMail = reader.GetString (4); // colEMail
			customer.Active = reader.GetBoolean (5); // colActive
			customer.Enabled = reader.GetBoolean (6); // colEnabled
			customer.Verified = reader.GetBoolean (7); // colVerified
			customer.NamePrefix = reader.GetString (8); // colNamePrefix
			customer.NameFirst = reader.GetString (9); // colNameFirst
			customer.NameLast = reader.GetString (10); // colNameLast
			customer.NameSuffix = reader.GetString (11); // colNameSuffix
			customer.Address1 = reader.GetString (12); // colAddress1
			customer.Address2 = reader.GetString (13); // colAddress2
			customer.City = reader.GetString (14); // colCity
			customer.State = reader.GetString (15); // colState
			customer.Zip = reader.GetString (16); // colZip
			customer.Country = reader.GetString (17); // colCountry
			// The services text is parsed back into a dictionary, with names lower-cased and
			// unreadable lines dropped.
			customer.Services = ServicesFromString (reader.GetString (18)); // colServices
			customer.Notes = reader.GetString (19); // colNotes
			return customer;
		}

		// DELETE __________________________________________________________

		static string Delete (string customerId)
		{
			// Private single-statement delete, used only by the public overload below.
			if (String.IsNullOrEmpty (customerId)) {
				throw new ArgumentNullException("customerId");
			}

			StringBuilder sb = new StringBuilder ();
			sb.Append ("DELETE FROM \"");
			sb.Append (TABLENAME);
			sb.Append ("\" ");
			sb.Append (" WHERE ");
			sb.Append ("UPPER(\"colCustomerID\") = ");
			sb.Append (PostgreSQLTool.FormatString (customerId.ToUpper ()));
			sb.Append (";");
			return sb.ToString ();
		}

		public static string Delete (CustomerRecord customer)
		{
			if (customer == null) {
				throw new ArgumentNullException("customer");
			}
			if (String.IsNullOrEmpty (customer.Id)) {
				throw new ArgumentNullException("customer.Id");
			}

			// Both statements go into one string, with the update first. The row being deleted
			// then already carries the deleting editor in colLastEditedBy when the delete trigger
			// reads OLD.
			StringBuilder sb = new StringBuilder ();
			sb.Append (Update_LastEditedBy (customer.Id, customer.LastEditedBy));
			sb.Append (Delete (customer.Id));
			return sb.ToString ();
		}

		// Services ________________________________________________________

		public static string ServicesToString (Dictionary <string,
			DateTime> services)
		{
			// Writes one "name=yyyy/MM/dd" line per entry, each ending in a newline. Entries with
			// an empty name are skipped. Using the invariant culture keeps the slashes literal;
			// for example, a date of 5 January 2020 under "mail" gives "mail=2020/01/05\n". A null
			// dictionary throws NullReferenceException.
			StringBuilder sb = new StringBuilder ();
			foreach (string service in services.Keys) {
				if (!String.IsNullOrEmpty (service)) {
					sb.Append (service);
					sb.Append ("=");
					sb.Append (services [service].ToString ("yyyy/MM/dd",
						CultureInfo.InvariantCulture));
					sb.Append ("\n");
				}
			}
			return sb.ToString ();
		}

		public static Dictionary <string, DateTime> ServicesFromString (
			string services)
		{
			// Parses text in the form ServicesToString writes. The trailing newline leaves an
			// empty last line, and that line is skipped because it has no '='.
			Dictionary <string, DateTime> dict =
			                              new Dictionary <string, DateTime> ();
			string[] args = services.Split ('\n');
			foreach (string line in args) {
				string[] parts = line.Split ('=');
				// Only lines with exactly one '=' count; a line whose name or date contains a
				// second '=' is ignored.
				if (parts.Count () == 2) {
					// Names are lower-cased here, although ServicesToString writes them unchanged.
					// So "Mail" and "mail" collapse into a single key on reading, and the first
					// one read is kept.
					string service = parts [0].ToLower ();
					try {
						// Every non-digit becomes '/', so "2020-01-05" and "2020.01.05" both parse
						// as 2020/01/05. The digit groups must still be exactly four, two and two
						// long.
						string date = new string (parts [1].Select (c =>
							char.IsDigit (c) ? c : '/').ToArray ());
						DateTime dt = DateTime.ParseExact (date,
							              "yyyy/MM/dd", CultureInfo.InvariantCulture);
						if (!String.IsNullOrEmpty (service) &&
							!dict.ContainsKey (service)) {
							dict.Add (service, dt);
						}
					} catch {
						// do nothing
					}
				}
			}
			return dict;
		}
	}
}
