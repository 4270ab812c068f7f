/*
 * Checks the time-check service from the outside: its timer start and stop, which employees and
 * days one pass writes to TA_Tbl_ProcessedData, and how a failing row and a refused licence row
 * show up in that table and the event log. Each test seeds master rows through Seed, lets passes
 * run either on the service's own timer or through Db.RunPass, and then counts or reads the
 * processed rows. The service's OnStart and OnStop are non-public, so Call reaches them by
 * reflection.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using TimecheckDataProcess;
using Xunit;

namespace Timecheck.Tests
{
    /// <summary>The service's start, its pass over the companies, and a failing row.</summary>
    public class PassTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one.
        /// </summary>
        public PassTests()
        {
            Db.Clear();
        }

        /// <summary>
        /// Looks the method up by name among non-public instance members. A wrong name makes
        /// GetMethod return null, so Invoke fails with NullReferenceException. An exception thrown
        /// inside the method arrives wrapped in TargetInvocationException.
        /// </summary>
        static void Call(TimeCheckDataProcessService service, string method, params object[] args)
        {
            typeof(TimeCheckDataProcessService).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
        }

        /// <summary>
        /// Reads the first column of the first row, and goes through Convert.ToInt64 so the result
        /// is the same whatever integer type the provider returns for COUNT(*).
        /// </summary>
        static long Count(string sql, params object[] values)
        {
            return Convert.ToInt64(Db.Table(sql, values).Rows[0][0]);
        }

        [Fact]
        public void OnStartRunsPassesOnTheTimerAndOnStopStopsIt()
        {
            int company = Seed.Company("Acme", Seed.Today.AddDays(-2));
            Seed.Employee("E1", company);
            using (TimeCheckDataProcessService service = new TimeCheckDataProcessService())
            {
                // The default interval is 180000 ms, which is three minutes.
                Assert.Equal(180000, service.timer.Interval);
                // Shortened to 100 ms so passes start almost at once after OnStart.
                service.timer.Interval = 100;
                Call(service, "OnStart", new object[] { new string[0] });
                // Polls every 100 ms for up to 300 times, about 30 s, until two flagged rows
                // exist. Closure two days back gives E1 the days Today-1 and Today.
                for (int i = 0; i < 300 && Count("SELECT COUNT(*) FROM TA_Tbl_ProcessedData WHERE ProcessFlag = 1") < 2; i++) Thread.Sleep(100);
                // Set back to three minutes so no further pass starts before OnStop.
                service.timer.Interval = 180000;
                // Waits up to 10 s, in 100 ms steps, for Enabled to be true, so OnStop is tested
                // against a running timer.
                for (int i = 0; i < 100 && !service.timer.Enabled; i++) Thread.Sleep(100);
                Call(service, "OnStop");
                Assert.False(service.timer.Enabled);
            }
            // Still exactly 2 after several passes, so repeated passes add no duplicate rows.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM TA_Tbl_ProcessedData WHERE ProcessFlag = 1"));
        }

        [Fact]
        public void PassFillsAndProcessesTheRowsOfEveryEmployeeOfEveryCompany()
        {
            int first = Seed.Company("Acme", Seed.Today.AddDays(-3));
            int second = Seed.Company("Bolt", Seed.Today.AddDays(-2));
            // Plant sits two levels below Bolt, so B2 still belongs to the second company.
            int plant = Seed.Level("Plant", Seed.Level("Works", second));
            int shift = Seed.DayShift(first);
            int e1 = Seed.Employee("A1", first);
            Seed.AssignShift(e1, shift, Seed.Today.AddDays(-30));
            Seed.Employee("B1", second);
            Seed.Employee("B2", plant);

            Db.RunPass();

            DataTable rows = Db.Table("SELECT Employee_Code_Id, Date, ProcessFlag, Attendance FROM TA_Tbl_ProcessedData ORDER BY Employee_Code_Id, Date");
            // A1 gets three days (closure Today-3) and B1 and B2 get two days each (closure
            // Today-2), which makes seven rows in the ORDER BY order.
            Assert.Equal(new[] { "A1", "A1", "A1", "B1", "B1", "B2", "B2" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["Employee_Code_Id"]));
            Assert.All(rows.Rows.Cast<DataRow>(), r => Assert.Equal("1", Convert.ToString(r["ProcessFlag"])));
            // Row 0 is A1's first day, Today-2, the day after its closure of Today-3. Row 6 is
            // B2's last day, Today.
            Assert.Equal(Seed.Today.AddDays(-2), (DateTime)rows.Rows[0]["Date"]);
            Assert.Equal(Seed.Today, (DateTime)rows.Rows[6]["Date"]);
        }

        [Fact]
        public void FailingRowIsFlaggedWithItsMessageAndLogged()
        {
            int company = Seed.Company("Acme", Seed.Today.AddDays(-2));
            int shift = Seed.DayShift(company);
            // '18:75 PM' is no valid time, so processing this shift's row has to fail.
            Db.Exec("UPDATE TA_Tbl_Shifts SET Shift_EndTime = '18:75 PM' WHERE ShiftId = ?", shift);
            Seed.AssignShift(Seed.Employee("E1", company), shift, Seed.Today.AddDays(-30));
            DateTime day = Seed.Today.AddDays(-1);
            Seed.Punch("E1", day.AddHours(9), day.AddHours(18));

            Db.RunPass();

            DataRow row = Seed.Row("E1", day);
            Assert.Equal("1", Convert.ToString(row["IsErrored"]));
            Assert.NotEqual("", Convert.ToString(row["ErrorMessage"]));
            Assert.Contains(Db.EventLogMessages(), m => m.Contains("ProcessRecID : " + row["Process_Rec_ID"]));
            // Every row is either processed or flagged as errored, with none left pending.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM TA_Tbl_ProcessedData WHERE ProcessFlag = 0 AND IsErrored = 0"));
        }

        [Fact]
        public void LicenceRowThatTheDecryptorRefusesStopsThePassBeforeAnyCompany()
        {
            Seed.Employee("E1", Seed.Company("Acme", Seed.Today.AddDays(-2)));
            // A licence row holding only PackageVersion. The test expects Timer_Elapsed to log a
            // CryptographicException and no company to be processed.
            Db.Exec("INSERT INTO TA_Tbl_LIC_Details (PackageVersion) VALUES ('155.1')");

            Db.RunPass();

            Assert.Equal(0, Count("SELECT COUNT(*) FROM TA_Tbl_ProcessedData"));
            Assert.Contains(Db.EventLogMessages(), m => m.Contains("Timer_Elapsed") && m.Contains("CryptographicException"));
        }
    }
}
