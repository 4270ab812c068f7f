/*
 * Checks the processed-data row that one pass writes for an employee on a fixed day shift. The
 * inputs are punches, leave, weekly offs, holidays, permissions and shift settings. The
 * constructor starts from emptied tables and builds one company, a year-settings span around
 * today, a day shift, and employee E1, who is overtime eligible and on that shift from thirty days
 * back. Each test seeds its inputs, runs Db.RunPass, then reads E1's row for a date and compares
 * columns as text or numbers. Before a second pass, a test sets the day's ProcessFlag back to 0
 * and relies on the pass working that day again.
 */
using System;
using System.Data;
using Xunit;

namespace Timecheck.Tests
{
    /// <summary>The fixed-shift day (NonFlexibleHoursCalculation) through a pass.</summary>
    public class FixedShiftDayTests
    {
        readonly int company;
        readonly int shift;
        readonly int employee;
        readonly DateTime day = Seed.Today.AddDays(-3);

        public FixedShiftDayTests()
        {
            Db.Clear();
            company = Seed.Company("Acme", Seed.Today.AddDays(-8));
            // The span runs from a year back to a year ahead, so it covers every date these tests
            // use.
            Db.Exec("INSERT INTO TA_Tbl_YearSettings (YearSettings_FromDate, YearSettings_ToDate) VALUES (?, ?)", Seed.Today.AddYears(-1), Seed.Today.AddYears(1));
            shift = Seed.DayShift(company);
            employee = Seed.Employee("E1", company);
            // Overtime columns are asserted below, so E1 is made overtime eligible for every test.
            Db.Exec("UPDATE TA_Tbl_Employees SET OT_Eligible = 1 WHERE Employee_Id = ?", employee);
            Seed.AssignShift(employee, shift, Seed.Today.AddDays(-30));
        }

        static string Text(DataRow row, string column)
        {
            return Convert.ToString(row[column]);
        }

        static double Number(DataRow row, string column)
        {
            return Convert.ToDouble(row[column]);
        }

        [Fact]
        public void PresentDayGetsPunchesLateInEarlyOutAndHours()
        {
            // Two punch pairs with a lunch gap. The row shows the first in (9:20) and the last out
            // (4:30 PM). Late-in is 20 minutes past the 9:00 start, and early-out is 90 minutes
            // before the 18:00 end that these numbers imply.
            Seed.Punch("E1", day.AddHours(9).AddMinutes(20), day.AddHours(13).AddMinutes(5));
            Seed.Punch("E1", day.AddHours(13).AddMinutes(40), day.AddHours(16).AddMinutes(30));

            Db.RunPass();

            DataRow row = Seed.Row("E1", day);
            Assert.Equal(new[] { "Present", "Present", "Present" }, new[] { Text(row, "Attendance"), Text(row, "FNAttendanceCode"), Text(row, "ANAttendanceCode") });
            Assert.Equal(new[] { "9:20 AM", "4:30 PM", "In", "Out" }, new[] { Text(row, "InTime"), Text(row, "OutTime"), Text(row, "Inpunch"), Text(row, "Outpunch") });
            Assert.Equal(20, Number(row, "LateInMins"));
            Assert.Equal(90, Number(row, "EarlyOutMins"));
            Assert.Equal("1", Text(row, "ProcessFlag"));
        }

        void WeeklyOff(DateTime date)
        {
            // A weekly off is stored as a weekday name against the company's level, not as a date.
            Db.Exec("INSERT INTO TA_Tbl_WeeklyOffs (LevelId, WeekOff_Day) VALUES (?, ?)", company, date.DayOfWeek.ToString());
        }

        void Holiday(DateTime date)
        {
            // The holiday reaches the company only through the HolidayLevels row that links its
            // new id to the company's level.
            int holiday = Db.Insert("INSERT INTO TA_Tbl_Holidays (Holiday_Name, Holiday_Date) VALUES ('Founders Day', ?)", date);
            Db.Exec("INSERT INTO TA_Tbl_HolidayLevels (Holiday_Id, LevelId) VALUES (?, ?)", holiday, company);
        }

        void Leave(int leaveType, DateTime date, string sessionFrom, string sessionTo)
        {
            Db.Exec("INSERT INTO TA_Tbl_LeaveApplications (Employee_Id, LeaveType_id, Leave_FromDate, Leave_ToDate, Leave_SessionFrom, Leave_SessionTo, IsApproved) VALUES (?, ?, ?, ?, ?, ?, 1)",
                employee, leaveType, date, date, sessionFrom, sessionTo);
        }

        static int LeaveType(string code)
        {
            // Answers the new leave type's id, which the leave applications refer to.
            return Db.Insert("INSERT INTO TA_Tbl_LeaveTypes (LeaveType, LeaveType_Name) VALUES (?, ?)", code, code + " leave");
        }

        static string[] Attendance(DateTime date)
        {
            DataRow row = Seed.Row("E1", date);
            return new[] { Text(row, "Attendance"), Text(row, "FNAttendanceCode"), Text(row, "ANAttendanceCode") };
        }

        [Fact]
        public void DaysWithoutPunchesAreAbsentWeeklyOffHolidayLeaveOrPermission()
        {
            // Dates from six days back to one day back: a weekly off, a holiday, a full-day CL, a
            // first-half-only CL, a two-hour permission, and a day with nothing at all.
            int casual = LeaveType("CL");
            WeeklyOff(Seed.Today.AddDays(-6));
            Holiday(Seed.Today.AddDays(-5));
            Leave(casual, Seed.Today.AddDays(-4), "First half", "Second half");
            Leave(casual, Seed.Today.AddDays(-3), "First half", "First half");
            DateTime permitted = Seed.Today.AddDays(-2);
            Db.Exec("INSERT INTO TA_Tbl_Permissions (Employee_Id, Permission_Date, Permission_FromTime, Permission_ToTime, No_Of_Hours, IsApproved) VALUES (?, ?, ?, ?, '02:00', 1)",
                employee, permitted, permitted.AddHours(9), permitted.AddHours(11));

            Db.RunPass();

            Assert.Equal(new[] { "Weekly Off", "Weekly Off", "Weekly Off" }, Attendance(Seed.Today.AddDays(-6)));
            Assert.Equal(new[] { "Holiday", "Holiday", "Holiday" }, Attendance(Seed.Today.AddDays(-5)));
            Assert.Equal(new[] { "CL", "CL", "CL" }, Attendance(Seed.Today.AddDays(-4)));
            // With only the first half on leave, the afternoon code is Absent and TotalDays comes
            // to 0.5.
            Assert.Equal(new[] { "CL", "CL", "Absent" }, Attendance(Seed.Today.AddDays(-3)));
            Assert.Equal(0.5, Number(Seed.Row("E1", Seed.Today.AddDays(-3)), "TotalDays"));
            Assert.Equal(new[] { "Absent", "Absent", "Absent" }, Attendance(permitted));
            DataRow row = Seed.Row("E1", permitted);
            // The permission from 9:00 to 11:00 shows as 02:00 and as 120 minutes, yet with no
            // punches the day is still Absent.
            Assert.Equal(new[] { "02:00", "06:00" }, new[] { Text(row, "PermissionHrs"), Text(row, "WorkHrs") });
            Assert.Equal(120, Number(row, "PermissionHrsInMins"));
            Assert.Equal(new[] { "Absent", "Absent", "Absent" }, Attendance(Seed.Today.AddDays(-1)));
        }

        [Fact]
        public void OvertimeAfterTheShiftIsCountedAndApproved()
        {
            // With defined work hours on and an overtime window of 30 minutes to 4 hours, the
            // punch from 9:00 to 20:30 runs 2:30 past the 18:00 end. That is 150 minutes, and it
            // is approved at once.
            Db.Exec("UPDATE TA_Tbl_BasicShiftSettings SET DefinedWorkhrs = 1 WHERE CompanyId = ?", company);
            Db.Exec("UPDATE TA_Tbl_Shifts SET Shift_MinTimeOT = '00:30', Shift_MaxTimeOT = '04:00' WHERE ShiftId = ?", shift);
            Seed.Punch("E1", day.AddHours(9), day.AddHours(20).AddMinutes(30));

            Db.RunPass();

            DataRow row = Seed.Row("E1", day);
            Assert.Equal(new[] { "Present", "02:30", "Approved" }, new[] { Text(row, "Attendance"), Text(row, "NormOT"), Text(row, "OvertimeStatus") });
            Assert.Equal(150, Number(row, "OtMins"));
        }

        [Fact]
        public void OvertimeWithoutDefinedWorkHoursIsTheTimeBeforeAndAfterTheShift()
        {
            // Without defined work hours, the 30 minutes before 9:00 and the 2:30 after 18:00
            // together make 03:00, or 180 minutes.
            Seed.Punch("E1", day.AddHours(8).AddMinutes(30), day.AddHours(20).AddMinutes(30));

            Db.RunPass();

            DataRow row = Seed.Row("E1", day);
            Assert.Equal(new[] { "03:00", "03:00" }, new[] { Text(row, "NormOT"), Text(row, "HrsExtra") });
            Assert.Equal(180, Number(row, "OtMins"));
        }

        [Fact]
        public void OvertimeEligibleDayIsProcessedWhenTheCompanyHasNoSettingsRow()
        {
            // The first pass writes the day's row while the settings rows still exist. The
            // settings are then removed and the day reopened, so the second pass must work a day
            // with punches and no settings row without marking it errored.
            Db.RunPass();
            Db.Exec("DELETE FROM TA_Tbl_BasicShiftSettings");
            Seed.Punch("E1", day.AddHours(9), day.AddHours(20));
            Db.Exec("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0 WHERE Date = ?", day);

            Db.RunPass();

            DataRow row = Seed.Row("E1", day);
            Assert.Equal(new[] { "Present", "1", "0", "00:00" }, new[] { Text(row, "Attendance"), Text(row, "ProcessFlag"), Text(row, "IsErrored"), Text(row, "NormOT") });
        }

        [Fact]
        public void BonusLeaveIsCreditedForAWorkedWeeklyOffAndResetWhenTheDayIsNoLongerWorked()
        {
            // E1 is made comp-off eligible and works four hours on a weekly off. That marks the
            // day BL and adds one BonusLeave row.
            Db.Exec("UPDATE TA_Tbl_Employees SET CompOff_Eligible = 1 WHERE Employee_Id = ?", employee);
            WeeklyOff(day);
            Seed.Punch("E1", day.AddHours(10), day.AddHours(14));

            Db.RunPass();

            Assert.Equal("BL", Text(Seed.Row("E1", day), "Status"));
            Assert.Equal(1, Db.Table("SELECT * FROM TA_Tbl_BonusLeave WHERE Employee_Id = ? AND Worked_Date = ?", employee, day).Rows.Count);

            // Voiding every punch and reopening the day turns it back into an unworked weekly off.
            // The second pass clears the Status and removes the bonus leave row.
            Db.Exec("UPDATE TA_Tbl_ClockDetails SET IsVoid = 1");
            Db.Exec("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0 WHERE Date = ?", day);
            Db.RunPass();

            Assert.Equal(new[] { "Weekly Off", "Weekly Off", "Weekly Off" }, Attendance(day));
            Assert.Equal("", Text(Seed.Row("E1", day), "Status"));
            Assert.Equal(0, Db.Table("SELECT * FROM TA_Tbl_BonusLeave").Rows.Count);
        }

        [Fact]
        public void LateInCountsFromTheShiftStartOnlyPastTheGraceTime()
        {
            // A 9:08 arrival is within the grace time and counts no late-in. A 9:11 arrival counts
            // all 11 minutes from the 9:00 start, not only the minutes past the grace.
            DateTime other = day.AddDays(-1);
            Seed.Punch("E1", other.AddHours(9).AddMinutes(8), other.AddHours(18));
            Seed.Punch("E1", day.AddHours(9).AddMinutes(11), day.AddHours(18));

            Db.RunPass();

            Assert.Equal(0, Number(Seed.Row("E1", other), "LateInMins"));
            Assert.Equal(11, Number(Seed.Row("E1", day), "LateInMins"));
        }

        [Fact]
        public void SessionLeaveTakesItsHalfAndThePunchedHalfIsPresent()
        {
            // Leave on the second half only, with punches covering the morning.
            Leave(LeaveType("CL"), day, "Second half", "Second half");
            Seed.Punch("E1", day.AddHours(9), day.AddHours(13));

            Db.RunPass();

            Assert.Equal(new[] { "Present", "CL" }, new[] { Attendance(day)[1], Attendance(day)[2] });
        }

        [Fact]
        public void OvertimeIsRoundedOffAndWaitsForApprovalWhereTheCompanyNeedsIt()
        {
            // Rounding maps 105 to 134.99 minutes of overtime onto 120. Working to 20:10 gives 130
            // minutes past 18:00, so NormOT is 02:00. With approval required, E2 (eligible for
            // both overtime and comp off) gets Pending, while E1's status stays empty.
            Db.Exec("UPDATE TA_Tbl_BasicShiftSettings SET DefinedWorkhrs = 1, OTRoundoffEnable = 1, OTApproval = 1 WHERE CompanyId = ?", company);
            Db.Exec("UPDATE TA_Tbl_Shifts SET Shift_MinTimeOT = '00:30', Shift_MaxTimeOT = '04:00' WHERE ShiftId = ?", shift);
            Db.Exec("INSERT INTO TA_Tbl_OTRoundOffSettings (ShiftSettingId, From_Mins, To_Mins, RoundOff_Mins) SELECT ShiftSettingId, 105, 134.99, 120 FROM TA_Tbl_BasicShiftSettings");
            int both = Seed.Employee("E2", company);
            Db.Exec("UPDATE TA_Tbl_Employees SET OT_Eligible = 1, CompOff_Eligible = 1 WHERE Employee_Id = ?", both);
            Seed.AssignShift(both, shift, Seed.Today.AddDays(-30));
            Seed.Punch("E1", day.AddHours(9), day.AddHours(20).AddMinutes(10));
            Seed.Punch("E2", day.AddHours(9), day.AddHours(20).AddMinutes(10));

            Db.RunPass();

            DataRow row = Seed.Row("E1", day);
            Assert.Equal(new[] { "02:00", "" }, new[] { Text(row, "NormOT"), Text(row, "OvertimeStatus") });
            Assert.Equal(120, Number(row, "OtMins"));
            Assert.Equal("Pending", Text(Seed.Row("E2", day), "OvertimeStatus"));
        }

        [Fact]
        public void HolidayOnAWeeklyOffIsPaidAtTheWeeklyOffRateWhenTheCompanySaysSo()
        {
            // Four hours are worked on a day that is both weekly off and holiday. At the holiday
            // rate of 1 that is 04:00. Once otOption is WeeklyOff, the weekly-off rate of 2 gives
            // 08:00.
            Db.Exec("UPDATE TA_Tbl_BasicShiftSettings SET WeekOffOT = 2, HolidayOT = 1 WHERE CompanyId = ?", company);
            WeeklyOff(day);
            Holiday(day);
            Seed.Punch("E1", day.AddHours(10), day.AddHours(14));

            Db.RunPass();
            string holidayRate = Text(Seed.Row("E1", day), "HolOT");
            Db.Exec("UPDATE TA_Tbl_BasicShiftSettings SET otOption = 'WeeklyOff' WHERE CompanyId = ?", company);
            Db.Exec("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0 WHERE Date = ?", day);
            Db.RunPass();

            Assert.Equal(new[] { "04:00", "08:00" }, new[] { holidayRate, Text(Seed.Row("E1", day), "HolOT") });
        }

        [Fact]
        public void OutPunchWithoutATypeLeavesOutpunchEmpty()
        {
            // Clearing the out-punch type keeps the day Present but leaves the Outpunch column
            // empty.
            Seed.Punch("E1", day.AddHours(9), day.AddHours(18));
            Db.Exec("UPDATE TA_Tbl_ClockDetails SET Clk_OutPunchType = NULL");

            Db.RunPass();

            Assert.Equal(new[] { "Present", "" }, new[] { Text(Seed.Row("E1", day), "Attendance"), Text(Seed.Row("E1", day), "Outpunch") });
        }

        [Fact]
        public void TemporaryWeekdayClosesTheShiftEarly()
        {
            // The temporary weekday ends the day at 1 PM, so leaving at 13:00 counts as no
            // early-out and both halves are present.
            Seed.TemporaryWeekday(day, "01:00 PM", shift, company);
            Seed.Punch("E1", day.AddHours(9), day.AddHours(13));

            Db.RunPass();

            DataRow row = Seed.Row("E1", day);
            Assert.Equal(new[] { "Present", "Present" }, new[] { Text(row, "FNAttendanceCode"), Text(row, "ANAttendanceCode") });
            Assert.Equal(0, Number(row, "EarlyOutMins"));
        }

        [Fact]
        public void TemporaryWeekdayClosesANightShiftOnTheMorningAfter()
        {
            // Every employee-shift row, which here is only E1's, moves to the night shift, and E2
            // joins that shift. The temporary weekday closes the shift at 04:00 the next morning.
            int night = Seed.NightShift(company);
            Db.Exec("UPDATE TA_Tbl_EmployeeShifts SET ShiftId = ?", night);
            Seed.AssignShift(Seed.Employee("E2", company), night, Seed.Today.AddDays(-30));
            Db.Exec("UPDATE TA_Tbl_Employees SET OT_Eligible = 1");
            Seed.TemporaryWeekday(day, "04:00 AM", night, company);
            // E1 leaves at 03:00, 60 minutes before the 04:00 close. E2 stays until 07:00, which
            // gives 03:00 of overtime and no early-out.
            Seed.Punch("E1", day.AddHours(22), day.AddHours(27));
            Seed.Punch("E2", day.AddHours(22), day.AddHours(31));

            Db.RunPass();

            Assert.Equal(60, Number(Seed.Row("E1", day), "EarlyOutMins"));
            DataRow row = Seed.Row("E2", day);
            Assert.Equal(new[] { "Present", "03:00" }, new[] { Text(row, "ANAttendanceCode"), Text(row, "NormOT") });
            Assert.Equal(0, Number(row, "EarlyOutMins"));
        }
    }
}
