/*
 * Runs the SQL strings from the table tools against a live PostgreSQL server and checks the rows
 * that come back. Config builds connection settings from the environment. NewDatabase creates an
 * empty, uniquely named database and installs the change-log table and the helper function that
 * the table triggers use. Each test then creates its own table and its triggers, executes the
 * generated insert, select, update and delete statements, and reads the change log that the
 * triggers fill. Exec, Scalar and Query are thin Npgsql wrappers that every test shares.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net;
using EltaTo.IWS.Common.Database;
using EltaTo.IWS.Common.Database.Data;
using EltaTo.IWS.Common.Database.FilterParameters;
using EltaTo.IWS.Common.Database.SQL;
using Npgsql;
using Xunit;

namespace DRADEREX.Tests.IWS
{
    // The SQL builders against the PostgreSQL server that run-tests.sh starts on 127.0.0.1 (port in DRADEREX_PG_PORT).
    public class PostgreSQLTests
    {
        static DBConfig Config(string database)
        {
            // The port is read on every call. Without it the assertion stops the test with a
            // message instead of failing later inside int.Parse.
            string port = Environment.GetEnvironmentVariable("DRADEREX_PG_PORT");
            Assert.False(string.IsNullOrEmpty(port), "DRADEREX_PG_PORT is unset: run the tests through run-tests.sh, which starts PostgreSQL");
            // Connects over the loopback address as the postgres user.
            return new DBConfig(database, IPAddress.Loopback, int.Parse(port), "postgres", "trust");
        }

        // A fresh database for each test (no enlisting: Mono's WCF in the client tests can leave a finished
        // TransactionScope on the test thread), with the change log and its triggers' helper function.
        static NpgsqlConnection NewDatabase()
        {
            // The "t" prefix matters because a GUID's hexadecimal form can begin with a digit, and
            // an unquoted PostgreSQL identifier can't.
            string name = "t" + Guid.NewGuid().ToString("N");
            // CREATE DATABASE has to run while connected to another database, so the server's
            // default postgres database is used and its connection is closed afterwards.
            using (var admin = new NpgsqlConnection(Config("postgres").ConnectionString() + ";Enlist=false"))
            {
                admin.Open();
                Exec(admin, "CREATE DATABASE " + name);
            }
            var db = new NpgsqlConnection(Config(name).ConnectionString() + ";Enlist=false");
            db.Open();
            // The helper function and the change log are created before any table triggers, which
            // call the function and write change-log rows.
            Exec(db, TableSQLTool_Common.CreateFunction_UpdateLastEditedOn().Replace("RETURNS opaque", "RETURNS trigger"));
            Exec(db, TableSQLTool_ChangeLog.CreateSequence());
            Exec(db, TableSQLTool_ChangeLog.Create());
            Exec(db, TableSQLTool_ChangeLog.CreateIndices());
            return db;
        }

        // PostgreSQL 15 no longer has the pseudo-type "opaque" that the trigger functions were written with; "trigger" replaced it.
        static void CreateTriggers(NpgsqlConnection db, string sql)
        {
            Exec(db, sql.Replace("RETURNS opaque", "RETURNS trigger"));
        }

        static void Exec(NpgsqlConnection db, string sql)
        {
            using (var cmd = new NpgsqlCommand(sql, db)) cmd.ExecuteNonQuery();
        }

        static object Scalar(NpgsqlConnection db, string sql)
        {
            // Returns the raw value of the first column. PostgreSQL's count comes back as a 64-bit
            // integer, which is why the tests compare it with 2L.
            using (var cmd = new NpgsqlCommand(sql, db)) return cmd.ExecuteScalar();
        }

        static List<T> Query<T>(NpgsqlConnection db, string sql, Func<DbDataReader, T> read)
        {
            var rows = new List<T>();
            // All rows are read and the reader is disposed before returning, so the connection is
            // free for the next command.
            using (var cmd = new NpgsqlCommand(sql, db))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read()) rows.Add(read(reader));
            return rows;
        }

        // Jobs L7.6 and L7.7: customers are created, found by keyword, read back, edited and deleted, each change logged.
        [Fact]
        public void L7_6_CustomersInsertSelectByKeywordReadUpdateDelete()
        {
            using (var db = NewDatabase())
            {
                Exec(db, TableSQLTool_Customer.Create());
                Exec(db, TableSQLTool_Customer.CreateIndices());
                CreateTriggers(db, TableSQLTool_Customer.CreateTriggers());
                var ann = new CustomerRecord { Id = "cust-1", LastEditedBy = "tester", EMail = "ann@example.test", NameFirst = "Ann", NameLast = "O'Hara", City = "Springfield", Enabled = true };
                ann.AddService(CustomerRecord.SERVICE_IDENTIFY_VIDEO_1, new DateTime(2031, 1, 2));
                // This overload also stores a password, which FetchPassword reads back later. The
                // second customer is inserted without one.
                Exec(db, TableSQLTool_Customer.Insert(ann, "secret"));
                Exec(db, TableSQLTool_Customer.Insert(new CustomerRecord { Id = "cust-2", LastEditedBy = "tester", EMail = "bob@example.test", NameLast = "Smith" }));

                // The keyword in lower case with an apostrophe still finds "O'Hara", so the search
                // ignores case and quotes the text correctly in SQL.
                var back = Assert.Single(Query(db, TableSQLTool_Customer.Select_List(0, 10, TableSQLTool_Customer.Where_Keyword("o'hara")), TableSQLTool_Customer.Read));
                // Ids and LastEditedBy are stored in upper case, whatever case was given.
                Assert.Equal("CUST-1", back.Id);
                Assert.Equal("O'Hara", back.NameLast);
                Assert.Equal("TESTER", back.LastEditedBy);
                Assert.Equal(new DateTime(2031, 1, 2), back.Services[CustomerRecord.SERVICE_IDENTIFY_VIDEO_1]);
                Assert.True(back.Enabled && back.CanIdentifyVideo(1));
                // A null filter counts every row in the table.
                Assert.Equal(2L, Scalar(db, TableSQLTool_Customer.Select_Count(null)));
                // The mixed-case Id "Cust-1" still finds the customer stored as CUST-1.
                Assert.Equal("secret", Scalar(db, TableSQLTool_Customer.FetchPassword("Cust-1")));

                back.City = "Shelbyville";
                back.LastEditedBy = "editor";
                Exec(db, TableSQLTool_Customer.Update(back));
                Assert.Equal("Shelbyville", Query(db, TableSQLTool_Customer.Select("cust-1"), TableSQLTool_Customer.Read)[0].City);
                // Only the edited customer is deleted, so one row remains.
                Exec(db, TableSQLTool_Customer.Delete(back));
                Assert.Equal(1L, Scalar(db, TableSQLTool_Customer.Select_Count(null)));
                // Nulls and the full date range leave the table name as the only filter on the
                // change log.
                var actions = Query(db, TableSQLTool_ChangeLog.Select_List(0, 10, TableSQLTool_ChangeLog.Where_Uber(null, null, "tblCustomer", null, null, DateTime.MinValue, DateTime.MaxValue)), r => TableSQLTool_ChangeLog.Read(r).Action);
                // Sorting makes the check independent of the order in which the log returns rows:
                // two inserts, one edit and one delete.
                Assert.Equal(new[] { "Added", "Added", "Deleted", "Edited" }, actions.OrderBy(a => a));
            }
        }

        // Job L7.6: an employee and his permissions, a revoked one included, survive the table; updates are logged.
        [Fact]
        public void L7_6_EmployeesRoundTripWithPermissions()
        {
            using (var db = NewDatabase())
            {
                Exec(db, TableSQLTool_Employee.Create());
                Exec(db, TableSQLTool_Employee.CreateIndices());
                CreateTriggers(db, TableSQLTool_Employee.CreateTriggers());
                var eve = new EmployeeRecord { Id = "eve", LastEditedBy = "admin", Name = "Eve", EMail = "eve@example.test", Enabled = true, ValidationLevel = 500 };
                eve.AddPermission(EmployeeRecord.PERMISSION_KEY_DATA_ANY);
                // The revoked permission is stored as false and, as the read-back checks, still
                // reads as false afterwards.
                eve.CanManageUsers = false;
                Exec(db, TableSQLTool_Employee.Insert(eve, "pw"));
                Exec(db, TableSQLTool_Employee.Insert(new EmployeeRecord { Id = "adam", LastEditedBy = "admin", EMail = "adam@example.test" }));

                // Looked up in upper case, matching the way Ids are stored.
                var back = Query(db, TableSQLTool_Employee.Select("EVE"), TableSQLTool_Employee.Read)[0];
                Assert.Equal("Eve", back.Name);
                Assert.Equal(500, back.ValidationLevel);
                Assert.True(back.Enabled && back.CanEditData);
                Assert.False(back.CanManageUsers);
                back.Name = "Eve Adams";
                Exec(db, TableSQLTool_Employee.Update(back));
                // ADAM is expected first although it was inserted second, so this check depends on
                // the order in which Select_List returns rows.
                Assert.Equal(new[] { "ADAM", "EVE" }, Query(db, TableSQLTool_Employee.Select_List(0, 10), r => TableSQLTool_Employee.Read(r).Id));
                Assert.Equal("pw", Scalar(db, TableSQLTool_Employee.FetchPassword("eve")));
                Assert.Equal(2L, Scalar(db, TableSQLTool_Employee.Select_Count(null)));
            }
        }

        // Jobs L7.6 and L7.11: change-log rows found through a filter's keyword, action and user, and deleted by date.
        [Fact]
        public void L7_6_ChangeLogFilteredByKeywordAndDeleted()
        {
            using (var db = NewDatabase())
            {
                Exec(db, TableSQLTool_Employee.Create());
                // Only the triggers matter here. The employee indices are left out because no
                // lookup needs them.
                CreateTriggers(db, TableSQLTool_Employee.CreateTriggers());
                var eve = new EmployeeRecord { Id = "eve", LastEditedBy = "admin", Name = "Eve", EMail = "eve@example.test" };
                Exec(db, TableSQLTool_Employee.Insert(eve));
                eve.Name = "Eve Adams";
                // The edit is made under a different user so that the filter's user condition has
                // something to tell apart.
                eve.LastEditedBy = "boss";
                Exec(db, TableSQLTool_Employee.Update(eve));

                // The keyword, action and user are given in cases unlike the stored values. One
                // row has to match, so the filter ignores case.
                var filter = new ChangeLogFilterParameters { Keyword = "adams", Action = "edited", UserId = "Boss" };
                string where = TableSQLTool_ChangeLog.Where_Uber(filter.UserId, filter.Action, filter.TableName, filter.FieldName, filter.Keyword, filter.StartDate, filter.EndDate);
                var entry = Assert.Single(Query(db, TableSQLTool_ChangeLog.Select_List(0, 10, where), TableSQLTool_ChangeLog.Read));
                Assert.Equal("tblEmployee", entry.TableName);
                Assert.Equal("EVE", entry.RecordId);
                Assert.Equal("Name", entry.FieldName);
                // The log keeps both the value before the change and the value after it.
                Assert.Equal("Eve", entry.OldValue);
                Assert.Equal("Eve Adams", entry.NewValue);
                Assert.Equal(entry.Id, Query(db, TableSQLTool_ChangeLog.Select(TableSQLTool_ChangeLog.Where_Id(entry.Id)), TableSQLTool_ChangeLog.Read)[0].Id);
                // The two rows are the one added by the insert and the one edited by the update.
                Assert.Equal(2L, Scalar(db, TableSQLTool_ChangeLog.Select_Count(null)));
                // A window of one hour either side of now covers both rows written during this
                // test.
                Exec(db, TableSQLTool_ChangeLog.Delete(TableSQLTool_ChangeLog.Where_CreatedRange(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1))));
                Assert.Equal(0L, Scalar(db, TableSQLTool_ChangeLog.Select_Count(null)));
            }
        }
    }
}
