/*
 * Checks the flexible-hours path of a pass. The company settings carry IsFlexible 1 and
 * FlexibleFlag 2, and employee F1 is flagged flexible and put on the day shift. The constructor
 * empties the tables first, as the fixed-shift tests do. Each test seeds punches, leave or
 * settings, runs one pass, and reads back F1's or another employee's row by code and date.
 * Attendance answers the day, first-half and second-half codes together.
 */
using System;
using System.Data;
using Xunit;

namespace Timecheck.Tests
{
    /// <summary>The flexible-hours day (FlexibleHoursCalculation) through a pass.</summary>
    public class FlexibleDayTests
    {
        readonly int company;
        readonly int shift;
        readonly int employee;
        readonly DateTime day = Seed.Today.AddDays(-3);

        public FlexibleDayTests()
        {
            Db.Clear();
            company = Seed.Company("Flexi", Seed.Today.AddDays(-8));
            Db.Exec("UPDATE TA_Tbl_BasicShiftSettings SET IsFlexible = 1, FlexibleFlag = 2 WHERE CompanyId = ?", company);
            Db.Exec("INSERT INTO TA_Tbl_YearSettings (YearSettings_FromDate, YearSettings_ToDate) VALUES (?, ?)", Seed.Today.AddYears(-1), Seed.Today.AddYears(1));
            shift = Seed.DayShift(company);
            employee = Flexible("F1");
        }

        int Flexible(string code)
        {
            int id = Seed.Employee(code, company);
            Db.Exec("UPDATE TA_Tbl_Employees SET IsFlexible = 1 WHERE Employee_Id = ?", id);
            Seed.AssignShift(id, shift, Seed.Today.AddDays(-30));
            return id;
        }

        static string[] Attendance(string code, DateTime date)
        {
            DataRow row = Seed.Row(code, date);
            return new[] { Convert.ToString(row["Attendance"]), Convert.ToString(row["FNAttendanceCode"]), Convert.ToString(row["ANAttendanceCode"]) };
        }

        [Fact]
        public void FlexibleEmployeeDaysAreCalculatedOnTheHoursWorked()
        {
            DateTime absent = day.AddDays(-1);
            DateTime additionalOff = day.AddDays(-2);
            // The week of the month is (Day - 1) / 7. Days 1 to 7 are the First Week, days 8 to 14
            // the Second, and day 15 gives 14 / 7 = 2, the Third Week.
            Db.Exec("INSERT INTO TA_Tbl_AdditionalWeekOffs (LevelId, Addl_WeekOff_Day, Addl_WeekOff_Week) VALUES (?, ?, ?)",
                company, additionalOff.DayOfWeek.ToString(), new[] { "First Week", "Second Week", "Third Week", "Fourth Week", "Fifth Week" }[(additionalOff.Day - 1) / 7]);
            Seed.Punch("F1", day.AddHours(10).AddMinutes(30), day.AddHours(19).AddMinutes(30));

            Db.RunPass();

            DataRow row = Seed.Row("F1", day);
            Assert.Equal(new[] { "Present", "Present", "Present" }, Attendance("F1", day));
            Assert.Equal(new[] { "10:30 AM", "7:30 PM", "09:00" }, new[] { Convert.ToString(row["InTime"]), Convert.ToString(row["OutTime"]), Convert.ToString(row["HrsWork"]) });
            // Arriving at 10:30 on a 9:00 shift counts no late-in. The 540 minutes worked show as
            // 09:00, with 60 extra minutes.
            Assert.Equal(new[] { 0.0, 540, 60 }, new[] { Convert.ToDouble(row["LateInMins"]), Convert.ToDouble(row["HoursWorkInMins"]), Convert.ToDouble(row["ExtraMins"]) });
            Assert.Equal(new[] { "Weekly Off", "Weekly Off", "Weekly Off" }, Attendance("F1", additionalOff));
            Assert.Equal(new[] { "Absent", "Absent", "Absent" }, Attendance("F1", absent));
        }

        [Fact]
        public void FlexibleFlagOneOrTwoTakesTheFlexibleCalculationAndAnyOtherTheFixedShift()
        {
            Seed.Punch("F1", day.AddHours(10).AddMinutes(30), day.AddHours(19).AddMinutes(30));
            double[] lateIn = new double[3];
            // Each flag value is written and the day reopened before its own pass. Only flag 0
            // charges the 90 minutes from 9:00 to 10:30 as late-in.
            for (int flag = 0; flag < 3; flag++)
            {
                Db.Exec("UPDATE TA_Tbl_BasicShiftSettings SET FlexibleFlag = ? WHERE CompanyId = ?", flag, company);
                Db.Exec("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0");
                Db.RunPass();
                lateIn[flag] = Convert.ToDouble(Seed.Row("F1", day)["LateInMins"]);
            }

            Assert.Equal(new[] { 90.0, 0, 0 }, lateIn);
        }

        [Fact]
        public void TwoHalfDayLeavesOfADateMakeAFullDayOfTheLastLeave()
        {
            Flexible("F2");
            // F2's id is read back by its employee code.
            int f2 = Convert.ToInt32(Db.Table("SELECT Employee_Id FROM TA_Tbl_Employees WHERE Employee_Code_Id = 'F2'").Rows[0][0]);
            int casual = Db.Insert("INSERT INTO TA_Tbl_LeaveTypes (LeaveType, LeaveType_Name) VALUES ('CL', 'Casual leave')");
            // The morning is CL and the afternoon LOP. The LOP application, inserted last, becomes
            // the code for the whole day.
            Db.Exec("INSERT INTO TA_Tbl_LeaveApplications (Employee_Id, Type, LeaveType_id, Leave_FromDate, Leave_ToDate, Leave_SessionFrom, Leave_SessionTo, IsApproved) VALUES (?, 'Leave', ?, ?, ?, 'First half', 'First half', 1)",
                f2, casual, day, day);
            Db.Exec("INSERT INTO TA_Tbl_LeaveApplications (Employee_Id, Type, Leave_FromDate, Leave_ToDate, Leave_SessionFrom, Leave_SessionTo, IsApproved) VALUES (?, 'LOP', ?, ?, 'Second half', 'Second half', 1)",
                f2, day, day);

            Db.RunPass();

            Assert.Equal(new[] { "LOP", "LOP", "LOP" }, Attendance("F2", day));
        }

        [Fact]
        public void TemporaryWeekdayClosesANightShiftOnTheMorningAfter()
        {
            // Early exit is on, and the temporary weekday closes the night shift at 04:00. The 6.5
            // hours from 22:00 to 04:30 come out as 05:30 of work plus 01:00 extra, with no
            // early-out.
            Db.Exec("UPDATE TA_Tbl_BasicShiftSettings SET EarlyExit = 1 WHERE CompanyId = ?", company);
            int night = Seed.NightShift(company);
            Db.Exec("UPDATE TA_Tbl_EmployeeShifts SET ShiftId = ?", night);
            Seed.TemporaryWeekday(day, "04:00 AM", night, company);
            Seed.Punch("F1", day.AddHours(22), day.AddHours(28).AddMinutes(30));

            Db.RunPass();

            DataRow row = Seed.Row("F1", day);
            Assert.Equal(new[] { "05:30", "01:00" }, new[] { Convert.ToString(row["WorkHrs"]), Convert.ToString(row["HrsExtra"]) });
            Assert.Equal(0, Convert.ToDouble(row["EarlyOutMins"]));
        }

        [Fact]
        public void DayWithoutAnOutPunchKeepsShiftHoursOfThirteenOrMore()
        {
            // A 13-hour shift from 07:00 to 21:00, with only an in punch at 07:00 and no out
            // punch.
            Db.Exec("UPDATE TA_Tbl_Shifts SET Shift_StartTime = '07:00 AM', Shift_EndTime = '09:00 PM', Shift_TotalWorkingHours = '13:00' WHERE ShiftId = ?", shift);
            Db.Exec("INSERT INTO TA_Tbl_ClockDetails (Clk_EmpId, Clk_Date, Clk_InDate, Clk_InPunchType) VALUES ('F1', ?, ?, 'In')", day, day.AddHours(7));

            Db.RunPass();

            // With no out punch, the day's work hours equal the shift's 13:00 total.
            Assert.Equal("13:00", Convert.ToString(Seed.Row("F1", day)["WorkHrs"]));
        }
    }
}
