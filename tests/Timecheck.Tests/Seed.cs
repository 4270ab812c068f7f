/*
 * Inserts the master rows the tests need, each through ? parameters. Db.Insert returns the new
 * row's id, and the callers pass that id on to link the rows: a level to its shift settings,
 * shifts and employees, an employee to a shift assignment, and a temporary weekday to a level.
 * Today is fixed once when the class is first used, so every test and every expected date share
 * one value even if a run crosses midnight.
 */
using System;
using System.Data;

namespace Timecheck.Tests
{
    /// <summary>Master rows the tests build on, each inserted with parameters.</summary>
    static class Seed
    {
        public static readonly DateTime Today = DateTime.Today;

        /// <summary>A company (top level) with its basic shift settings; its window starts the day after closure.</summary>
        public static int Company(string name, DateTime closure)
        {
            // A NULL ParentId makes the level a top level, which is what a company is here.
            int companyId = Db.Insert("INSERT INTO TA_Tbl_Levels (Level_Name, ParentId) VALUES (?, NULL)", name);
            // The closure date sets the window. A closure of Today-2 covers Today-1 and Today.
            Db.Exec("INSERT INTO TA_Tbl_BasicShiftSettings (CompanyId, MonthClosure_EndDate) VALUES (?, ?)", companyId, closure);
            return companyId;
        }

        public static int Level(string name, int parentId)
        {
            return Db.Insert("INSERT INTO TA_Tbl_Levels (Level_Name, ParentId) VALUES (?, ?)", name, parentId);
        }

        public static int Employee(string code, int levelId)
        {
            // The fixed joining date of 2020-01-01 lies before any window the tests use, so
            // joining never cuts days off.
            return Db.Insert("INSERT INTO TA_Tbl_Employees (Employee_Code_Id, LevelId, Date_Of_Joining) VALUES (?, ?, ?)", code, levelId, new DateTime(2020, 1, 1));
        }

        /// <summary>09:00 AM to 06:00 PM, halves split by lunch 01:00 PM to 02:00 PM, 8 working hours, 10 minutes' grace.</summary>
        public static int DayShift(int companyId)
        {
            // Times are 12-hour strings. The halves of 04:00 and 04:00 add up to the 08:00 total,
            // and the second break covers the 01:00 PM to 02:00 PM lunch.
            return Db.Insert("INSERT INTO TA_Tbl_Shifts (CompanyId, Shift_Name, Shift_StartTime, Shift_EndTime, Shift_FirstHalf_EndTime, Shift_SecondHalf_StartTime, "
                + "Shift_BreakStartTime2, Shift_BreakEndTime2, Shift_TotalWorkingHours, Shift_FirstHalfWorkingHours, Shift_SecondHalfWorkingHours, Shift_GraceInTime) "
                + "VALUES (?, 'General', '09:00 AM', '06:00 PM', '01:00 PM', '02:00 PM', '01:00 PM', '02:00 PM', '08:00', '04:00', '04:00', '00:10')", companyId);
        }

        /// <summary>10:00 PM to 06:00 AM, halves split by a break 02:00 AM to 02:30 AM, 7:30 working hours.</summary>
        public static int NightShift(int companyId)
        {
            // Runs past midnight. The halves of 04:00 and 03:30 add up to 07:30, and no grace time
            // is set.
            return Db.Insert("INSERT INTO TA_Tbl_Shifts (CompanyId, Shift_Name, Shift_StartTime, Shift_EndTime, Shift_FirstHalf_EndTime, Shift_SecondHalf_StartTime, "
                + "Shift_BreakStartTime2, Shift_BreakEndTime2, Shift_TotalWorkingHours, Shift_FirstHalfWorkingHours, Shift_SecondHalfWorkingHours) "
                + "VALUES (?, 'Night', '10:00 PM', '06:00 AM', '02:00 AM', '02:30 AM', '02:00 AM', '02:30 AM', '07:30', '04:00', '03:30')", companyId);
        }

        /// <summary>The shift closes at closingTime on date for the employees of the level.</summary>
        public static void TemporaryWeekday(DateTime date, string closingTime, int shiftId, int levelId)
        {
            // From and to are the same date, so only that one day is covered. ShiftId is passed as
            // text.
            int weekday = Db.Insert("INSERT INTO TA_Tbl_TemWeekday (TempWeekday_FromDate, TempWeekday_ToDate, ClosingTime, ShiftId) VALUES (?, ?, ?, ?)", date, date, closingTime, shiftId.ToString());
            // Links the temporary weekday to the level, whose employees it then applies to.
            Db.Exec("INSERT INTO Ta_Tbl_Temporary_WeeklyOff_Levels (TempWeekday_Id, LevelId) VALUES (?, ?)", weekday, levelId);
        }

        public static void AssignShift(int employeeId, int shiftId, DateTime from)
        {
            Db.Exec("INSERT INTO TA_Tbl_EmployeeShifts (Employee_Id, ShiftId, From_Date) VALUES (?, ?, ?)", employeeId, shiftId, from);
        }

        public static void Punch(string code, DateTime inAt, DateTime outAt)
        {
            // Clk_Date takes the in-punch's date, so an out-punch on the next day is still filed
            // under the day the shift began.
            Db.Exec("INSERT INTO TA_Tbl_ClockDetails (Clk_EmpId, Clk_Date, Clk_InDate, Clk_InPunchType, Clk_OutDate, Clk_OutPunchType) VALUES (?, ?, ?, 'In', ?, 'Out')",
                code, inAt.Date, inAt, outAt);
        }

        public static DataRow Row(string code, DateTime date)
        {
            // Rows[0] throws IndexOutOfRangeException when no processed row exists for that
            // employee and date.
            return Db.Table("SELECT * FROM TA_Tbl_ProcessedData WHERE Employee_Code_Id = ? AND Date = ?", code, date).Rows[0];
        }
    }
}
