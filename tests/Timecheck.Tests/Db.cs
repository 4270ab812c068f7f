/*
 * Gives the tests direct ODBC access to the database named by the TimecheckConnection connection
 * string, and a way to run one processing pass of the service. Each helper opens its own
 * connection and disposes it when done. Values are bound to ? markers in the SQL, and a null is
 * sent as DBNull. Clear truncates every base table of the current schema, so each test starts from
 * empty tables. RunPass calls the service's private timer_Elapsed handler through reflection, then
 * stops the service timer.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using TimecheckDataProcess;

namespace Timecheck.Tests
{
    /// <summary>The test database (App.config) and one pass of the service, run as its timer runs it.</summary>
    static class Db
    {
        static string Connection
        {
            get { return ConfigurationManager.ConnectionStrings["TimecheckConnection"].ConnectionString; }
        }

        static OdbcCommand Command(OdbcConnection con, string sql, object[] values)
        {
            OdbcCommand cmd = new OdbcCommand(sql, con);
            // ODBC binds these by position, so the values must come in the same order as the ?
            // markers in the SQL.
            foreach (object value in values) cmd.Parameters.Add(new OdbcParameter("?", value ?? DBNull.Value));
            return cmd;
        }

        public static void Exec(string sql, params object[] values)
        {
            using (OdbcConnection con = new OdbcConnection(Connection))
            {
                con.Open();
                Command(con, sql, values).ExecuteNonQuery();
            }
        }

        /// <summary>Runs an INSERT and answers the new auto-increment id.</summary>
        public static int Insert(string sql, params object[] values)
        {
            using (OdbcConnection con = new OdbcConnection(Connection))
            {
                con.Open();
                Command(con, sql, values).ExecuteNonQuery();
                // LAST_INSERT_ID is kept per connection, so it must be read on the same open
                // connection as the INSERT.
                return Convert.ToInt32(new OdbcCommand("SELECT LAST_INSERT_ID()", con).ExecuteScalar());
            }
        }

        public static DataTable Table(string sql, params object[] values)
        {
            DataTable table = new DataTable();
            using (OdbcConnection con = new OdbcConnection(Connection))
            {
                // Fill opens the closed connection itself and closes it again, so no Open call is
                // needed here.
                new OdbcDataAdapter(Command(con, sql, values)).Fill(table);
            }
            return table;
        }

        public static void Clear()
        {
            foreach (DataRow row in Table("SELECT table_name FROM information_schema.tables WHERE table_schema = DATABASE() AND table_type = 'BASE TABLE'").Rows)
                Exec("TRUNCATE TABLE " + row[0]);
        }

        public static void RunPass(TimeCheckDataProcessService service)
        {
            // The handler is non-public, so it is found by reflection and invoked with a null
            // sender and null event arguments.
            typeof(TimeCheckDataProcessService).GetMethod("timer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(service, new object[] { null, null });
            // The timer is stopped after the pass so that it cannot start another pass while a
            // test reads the results.
            service.timer.Stop();
        }

        public static void RunPass()
        {
            using (TimeCheckDataProcessService service = new TimeCheckDataProcessService()) RunPass(service);
        }

        public static string[] EventLogMessages()
        {
            using (EventLog log = new EventLog("TC4.1DataProcessLog"))
                return log.Entries.Cast<EventLogEntry>().Select(e => e.Message).ToArray();
        }
    }
}
