/*
 * Works out one day's attendance for one employee on a flexible-hours shift and writes it into the
 * TA_Tbl_ProcessedData row named by the process record id. It gathers, in order, the year setting,
 * shift id and shift row, holiday flag, leave rows and first-in/last-out punches, then branches.
 * With both punches it derives late-in, early-out, late-exit, worked, missing, extra and overtime
 * minutes plus first-half (FN) and second-half (AN) codes; with one punch it writes a reduced
 * record; with none it hands everything gathered to UpdateAttendance_PunchesNotAvailed. Each
 * update is built as SQL text and passed as the single parameter of a stored procedure. The class
 * field strLeaveDay is reset and filled here and steers the later leave switches, and instance
 * members such as objDatafunction, gStrOverTimeStatus, gintCompanyId and the permission window
 * fields are read.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web;
using System.Configuration.Install;
using System.Timers;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        /// <summary>
        /// Flag parameters are compared as text or integers: inOT_Eligible, InCompoffEligible,
        /// inIsOTRoundOff and inIsHalfDayAttendance count only when equal to "True", and
        /// lateEntryCalc, earlyOutCalc, EarlyEntryCalc and lateExitCalc only when 1.
        /// inShiftSettingsId goes only to the overtime round-off helper; the shift actually applied
        /// is looked up again from the employee and date. inStatus "BL" triggers ResetBonusLeave.
        /// Results leave only through database writes; nothing is returned and no exception escapes
        /// the method.
        /// </summary>
        private void FlexibleHoursCalculation(Int64 inProcess_Rec_ID, int inEmployee_Id, String inEmployee_Code_Id, String inDate,
String inInTime, String inOT_Eligible, String inStatus, double inShftWeekOffOverTime, double inShftHolyOverTime, String inHolidayOnWeeklyOff,
Int64 inShiftSettingsId, String inIsOTRoundOff, String inIsHalfDayAttendance, string levelId, string InCompoffEligible, int lateEntryCalc, int earlyOutCalc, int EarlyEntryCalc , int lateExitCalc )
        {
            // The outer catch takes anything the inner blocks do not handle, such as a
            // DateTime.Parse failure on inDate or on a shift time, and skips every write still
            // pending, including the off-day and holiday pass at the end.
            try
            {
                // Set only when the matching punch parses; the one-punch branch uses them to
                // compute lateness only when an in-punch exists without an out-punch.
                bool blnInTimeAvailable = false;
                bool blnOutTimeAvailable = false;
                // Read from the shift row's 24HrsShift column on non-holidays; when true, the
                // shift end is pushed a further day when the shift window is built.
                bool b24HrsShift = false;

                // Feeds the Attendance column on the one-punch path; the two-punch update writes a
                // fixed 'Present' for Attendance and relies on the FN and AN codes instead.
                string strAttendanceforinTime = string.Empty;
                // FN and AN codes start as Absent and are overwritten in turn by holiday, leave,
                // weekly-off and presence rules; each stage assigns rather than merges, so the
                // last rule to run decides.
                string strLeaveandAbsentForinTime = "Absent";
                string strLeaveandAbsentForOutTime = "Absent";

                string strinbreak = "00:00";
                string stroutbreak = "00:00";

                // Half-shift working hours as hours:minutes text; the "00:00" default parses to
                // zero minutes when the shift row leaves them blank, and both values feed the
                // supposed-to-work figure and the half-day test.
                string strFirsthalfWrkinghrs = "00:00";
                string strSecondhalfworkinghrs = "00:00";

                int intYearSettingId = 0;
                // Written to the LeaveCode column on both update paths and passed to the no-punch
                // handler; this method keeps it empty.
                string Fnleavecategory = string.Empty;

                DateTime datInDate;

                datInDate = default(DateTime);
                // DateTime.Parse uses the current culture, so inDate must be in a form that
                // culture reads; a bad value throws into the outer catch before any write happens.
                datInDate = DateTime.Parse(inDate);
                // The year setting id goes into the YearSettingId column on every update path in
                // this method.
                intYearSettingId = GetYearSettingId(datInDate);

                int intShiftSettingId = 0;
                // The shift id drives the branches below: -1 is handled as a weekly off and values
                // above 0 as a working shift; 0 matches neither, so on the two-punch path it gets
                // no late, early or overtime calculation unless the additional week-off check
                // marks the day.
                intShiftSettingId = GetShiftId(inEmployee_Id, datInDate, inEmployee_Code_Id);

                int intAdditionalWeekOff = 0;
                // Used only by the no-punch handler at the end; the two-punch path calls
                // CheckAdditionalWeekOff again on its own.
                intAdditionalWeekOff = CheckAdditionalWeekOff(datInDate, inEmployee_Code_Id);

                DataTable dtbShiftDetails = new DataTable();
                // Expected working time held as a DateTime whose time of day is the duration; it
                // starts at midnight, meaning zero, and is later reduced by closing times,
                // half-day leave and permissions before being written as WorkHrs.
                DateTime datShiftWorkingHours;
                datShiftWorkingHours = default(DateTime);
                // Set together with blnbreakdatachange when a temporary closing time shortens the
                // shift; the WorkHrs column then takes this text instead of datShiftWorkingHours.
                string dteTotalShiftWorkinghrs = "00:00";
                bool blnbreakdatachange = false;

                string strCmpDate = string.Empty;
                // ISO date used for the database lookups and as the date part of every "date time"
                // string parsed below, so shift, grace and closing times all land on the
                // processing day.
                strCmpDate = datInDate.ToString("yyyy-MM-dd");

                int intCheckHoliday = 0;
                try
                {
                    // Any non-zero result marks the day a holiday. If the lookup throws, the error
                    // is logged and processing carries on with intCheckHoliday still 0, that is,
                    // as a non-holiday.
                    intCheckHoliday = CheckHoliday(strCmpDate, inEmployee_Id);
                    if (intCheckHoliday != 0)
                    {
                        strLeaveandAbsentForOutTime = "Holiday";
                        strLeaveandAbsentForinTime = "Holiday";
                    }
                }
                catch (Exception ex)
                {
                    // Logs with record id, employee and date but does not return, unlike the
                    // shift, leave and punch stages below.
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Holiday); ProcessRecID : " + inProcess_Rec_ID.ToString()
                        + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                }
                try
                {
                    // The shift row is loaded even on holidays, because later steps read its
                    // start, end, break, grace and half-day columns whatever the day type.
                    dtbShiftDetails = GettingShiftDetailsUsingShiftId(intShiftSettingId);
                    // Total working hours and the 24-hour flag are read only on non-holidays with
                    // a real shift and a shift row; on a holiday datShiftWorkingHours stays at
                    // zero and b24HrsShift stays false.
                    if ((intCheckHoliday == 0) && (intShiftSettingId != -1) && (dtbShiftDetails.Rows.Count > 0))
                    {
                        if ((dtbShiftDetails.Rows[0]["Shift_TotalWorkingHours"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_TotalWorkingHours"]) != string.Empty))
                        {
                            // Only the time of day matters: a value of "09:00" becomes today at
                            // 09:00, and its TimeOfDay of 9 hours is the expected work used later.
                            datShiftWorkingHours = Convert.ToDateTime(dtbShiftDetails.Rows[0]["Shift_TotalWorkingHours"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["24HrsShift"] != System.DBNull.Value) && (dtbShiftDetails.Rows[0]["24HrsShift"].ToString() != string.Empty))
                        {
                            b24HrsShift = Convert.ToBoolean(dtbShiftDetails.Rows[0]["24HrsShift"]);

                        }


                    }

                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Shift); ProcessRecID : " + inProcess_Rec_ID.ToString()
                         + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                    // Returning here writes nothing for the record and also skips the late-in and
                    // off-day attendance passes at the end of the method.
                    return;
                }

                // strLeaveDay is a class field, so it is cleared before the leave lookup;
                // otherwise a session label left from an earlier employee or date could steer the
                // leave switches below.
                strLeaveDay = "";
                string strLeaveStatus = string.Empty;
                string strLeaveTypeCode = string.Empty;
                DataTable dtbLeave = new DataTable();
                try
                {
                    // Leave rows for the employee on this date; an exception anywhere in this
                    // block aborts the whole record through the catch below.
                    dtbLeave = CheckLeaveAppliedorNot(inEmployee_Code_Id, datInDate);

                    if (dtbLeave.Rows.Count > 0)
                    {
                        // Rows are applied in order. strLeaveDay, strLeaveStatus and
                        // strLeaveTypeCode end up holding the last row's values, while FN and AN
                        // keep whatever each row wrote to its own half; for example a First
                        // half–First half row of one type followed by a Second half–Second half
                        // row of another gives FN the first code and AN the second.
                        for (int i = 0; i < dtbLeave.Rows.Count; i++)
                        {
                            // CheckLeave reduces the row's date and session range to a label that
                            // the switches further down compare against "Full Day", "First
                            // Session" and "Second Session".
                            strLeaveDay = CheckLeave
                                (datInDate, dtbLeave.Rows[i]["Leave_FromDate"].ToString(),
                                dtbLeave.Rows[i]["Leave_ToDate"].ToString(), dtbLeave.Rows[i]["Leave_SessionFrom"].ToString(),
                                dtbLeave.Rows[i]["Leave_SessionTo"].ToString());

                            // The Type column is mapped to a category; "Leave" means a leave-type
                            // code must be looked up, and any other category text is used directly
                            // as the attendance code.
                            strLeaveStatus = GetLeaveCategory(dtbLeave.Rows[i]["Type"].ToString());

                            // An empty category also falls to the else branch, where a matching
                            // session pair writes an empty code into that half.
                            if (strLeaveStatus != string.Empty && strLeaveStatus == "Leave")
                            {
                                // Only a positive LeaveType_id yields a code; a non-numeric id
                                // makes int.Parse throw, which aborts the record through the catch
                                // below.
                                if (dtbLeave.Rows[i]["LeaveType_id"] != DBNull.Value && int.Parse(Convert.ToString(dtbLeave.Rows[i]["LeaveType_id"])) > 0)
                                {
                                    strLeaveTypeCode = GetLeaveType(int.Parse(Convert.ToString(dtbLeave.Rows[i]["LeaveType_id"])));

                                    // Session pairs map to halves: First–Second covers both
                                    // halves, First–First only FN, Second–Second only AN; any
                                    // other pair, such as Second half to First half, leaves both
                                    // codes as they were.
                                    if (Convert.ToString(dtbLeave.Rows[i]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtbLeave.Rows[i]["Leave_SessionTo"]) == "Second half")
                                    {
                                        strLeaveandAbsentForinTime = strLeaveandAbsentForOutTime = strLeaveTypeCode;
                                    }
                                    else if (Convert.ToString(dtbLeave.Rows[i]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtbLeave.Rows[i]["Leave_SessionTo"]) == "First half")
                                    {
                                        strLeaveandAbsentForinTime = strLeaveTypeCode;
                                    }
                                    else if (Convert.ToString(dtbLeave.Rows[i]["Leave_SessionFrom"]) == "Second half" && Convert.ToString(dtbLeave.Rows[i]["Leave_SessionTo"]) == "Second half")
                                    {
                                        strLeaveandAbsentForOutTime = strLeaveTypeCode;
                                    }
                                }
                            }
                            else
                            {
                                // Same half mapping as above, but the code written is the category
                                // text itself rather than a leave-type code.
                                if (Convert.ToString(dtbLeave.Rows[i]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtbLeave.Rows[i]["Leave_SessionTo"]) == "Second half")
                                {
                                    strLeaveandAbsentForinTime = strLeaveandAbsentForOutTime = strLeaveStatus;
                                }
                                else if (Convert.ToString(dtbLeave.Rows[i]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtbLeave.Rows[i]["Leave_SessionTo"]) == "First half")
                                {
                                    strLeaveandAbsentForinTime = strLeaveStatus;
                                }
                                else if (Convert.ToString(dtbLeave.Rows[i]["Leave_SessionFrom"]) == "Second half" && Convert.ToString(dtbLeave.Rows[i]["Leave_SessionTo"]) == "Second half")
                                {
                                    strLeaveandAbsentForOutTime = strLeaveStatus;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Leave); ProcessRecID : " + inProcess_Rec_ID.ToString()
                         + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                    // As with the shift stage, a leave failure writes nothing for this record and
                    // skips the closing attendance passes.
                    return;
                }


                // Late-in and early-out text defaults to "00:00" and is replaced only when the
                // corresponding calculation runs.
                string dtLateInHrs = "00:00";
                string dtEarlyOutHrs = "00:00";
                string strInTime = string.Empty;
                string strOutTime = string.Empty;
                string strLateExitHrs = "00:00";
                // Days credited to the record: 1 by default and 0.5 when a first- or
                // second-session leave is found; it is written to TotalDays.
                double dblTotDay = 1;
                // Minute counts for late arrival, early departure and late exit stay 0 unless the
                // matching calculation runs; the two-punch update clamps negative values to 0
                // before writing.
                double lateinMins = 0;
                double EarlyOutMins = 0;
                double LateExitMins = 0;
                string strInPunchType = string.Empty;
                string strOutPunchType = string.Empty;
                string strInTimeDate = string.Empty;
                string strOutTimeDate = string.Empty;
                DateTime datInTime = default(DateTime);
                DateTime datOutTime = default(DateTime);
                // Becomes "Y" on a holiday; a "Y" suppresses late-in, early-out and late-exit and
                // makes the whole worked time count as extra hours.
                string strStatus = "N";
                try
                {
                    // GetFirstIn returns the first punch as text or an empty string. The full
                    // DateTime is kept in datInTime for comparisons, while strInTime and
                    // strInTimeDate are reduced to the culture's short time and short date for the
                    // SQL text.
                    strInTimeDate = GetFirstIn(inEmployee_Code_Id, strCmpDate);
                    // The punch type is written to the Inpunch column with quotes doubled.
                    strInPunchType = GetFirstInPunchType(inEmployee_Code_Id, strCmpDate);
                    if (strInTimeDate != string.Empty)
                    {
                        datInTime = DateTime.Parse(strInTimeDate);
                        strInTime = datInTime.ToShortTimeString();
                        // strInTimeDate now holds only the short date, which is what the Indate
                        // column receives.
                        strInTimeDate = datInTime.ToShortDateString();
                        blnInTimeAvailable = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure reading the in-punch aborts the record without any update.
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(GetFirstIn); ProcessRecID : " + inProcess_Rec_ID.ToString()
                         + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }

                try
                {
                    // The last-out lookup also receives the shift id, so its choice of punch can
                    // depend on the shift; the same empty-string and parse rules as for the
                    // in-punch apply.
                    strOutTimeDate = GetLastOut(inEmployee_Code_Id, strCmpDate, intShiftSettingId);
                    strOutPunchType = GetLastOutPunchType(inEmployee_Code_Id, strCmpDate);
                    if (strOutTimeDate != string.Empty)
                    {
                        datOutTime = DateTime.Parse(strOutTimeDate);
                        // Out-time is reduced to short time text for the OutTime column, while
                        // datOutTime keeps the full date-time for early-out and late-exit
                        // comparisons.
                        strOutTime = datOutTime.ToShortTimeString();
                        strOutTimeDate = datOutTime.ToShortDateString();
                        blnOutTimeAvailable = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure reading the out-punch also aborts the record without any update.
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(GetLastOut); ProcessRecID : " + inProcess_Rec_ID.ToString()
                        + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }

                // At least one punch takes the detailed path; with none, the no-punch handler
                // receives everything gathered so far.
                if ((strInTimeDate != string.Empty) || (strOutTimeDate != string.Empty))
                {
                    TimeSpan InTime = new TimeSpan();
                    DateTime datTemp = default(DateTime);
                    if (strInTime != string.Empty)
                    {
                        // Parsing the short time string drops seconds: a 09:07:45 punch becomes a
                        // TimeOfDay of 09:07:00.
                        datTemp = DateTime.Parse(strInTime);
                        InTime = datTemp.TimeOfDay;
                    }
                    TimeSpan OutTime = new TimeSpan();
                    if (strOutTime != string.Empty)
                    {
                        datTemp = DateTime.Parse(strOutTime);
                        OutTime = datTemp.TimeOfDay;
                    }

                    // Shift settings default to empty or "00:00" and are replaced only by
                    // non-null, non-empty columns, so a missing column keeps its default instead
                    // of throwing.
                    string shiftStartTime = string.Empty;
                    string shiftEndTime = string.Empty;

                    string strGraceInTime = "00:00";
                    string strGraceOutTime = "00:00";
                    string shiftMinTimeOT = "00:00";
                    string shiftMaxTimeOT = "00:00";

                    string shiftBreakStartTime1 = "00:00";
                    string shiftBreakEndTime1 = "00:00";
                    string shiftBreakStartTime2 = "00:00";
                    string shiftBreakEndTime2 = "00:00";
                    string shiftBreakStartTime3 = "00:00";
                    string shiftBreakEndTime3 = "00:00";

                    // Overtime multipliers: ShiftOT24Hr for working days comes from the shift row,
                    // the week-off and holiday ones from the caller; each multiplies raw minutes,
                    // and 0 means no overtime of that kind.
                    double ShiftOT24Hr = 0;
                    double shiftWeekOffOT = 0;
                    double shiftHolidayOT = 0;
                    // Minutes short of the supposed-to-work time; assigned only on the two-punch
                    // path when the employee falls short, and written to LessHoursInMins.
                    double MissingMins = 0;
                    bool booShiftType = false;

                    string strFirsthalfend = string.Empty;
                    string strSeconfhalfstart = string.Empty;


                    // Only the first shift row is read; a shift with no row leaves every default
                    // in place.
                    if (dtbShiftDetails.Rows.Count > 0)
                    {
                        if ((dtbShiftDetails.Rows[0]["Shift_TotalWorkingHours"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_TotalWorkingHours"]) != string.Empty))
                        {
                            int shiftWorkingHours = datShiftWorkingHours.Hour;
                            int shiftWorkingMinutes = datShiftWorkingHours.Minute;

                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_StartTime"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_StartTime"]) != string.Empty))
                        {
                            shiftStartTime = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_StartTime"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_EndTime"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_EndTime"]) != string.Empty))
                        {
                            shiftEndTime = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_EndTime"]);

                        }

                        if ((dtbShiftDetails.Rows[0]["Shift_BreakStartTime1"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakStartTime1"]) != string.Empty))
                        {
                            shiftBreakStartTime1 = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakStartTime1"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_BreakEndTime1"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakEndTime1"]) != string.Empty))
                        {
                            shiftBreakEndTime1 = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakEndTime1"]);
                        }

                        if ((dtbShiftDetails.Rows[0]["Shift_BreakStartTime2"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakStartTime2"]) != string.Empty))
                        {
                            shiftBreakStartTime2 = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakStartTime2"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_BreakEndTime2"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakEndTime2"]) != string.Empty))
                        {
                            shiftBreakEndTime2 = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakEndTime2"]);
                        }

                        if ((dtbShiftDetails.Rows[0]["Shift_BreakStartTime3"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakStartTime3"]) != string.Empty))
                        {
                            shiftBreakStartTime3 = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakStartTime3"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_BreakEndTime3"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakEndTime3"]) != string.Empty))
                        {
                            shiftBreakEndTime3 = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_BreakEndTime3"]);
                        }

                        if ((dtbShiftDetails.Rows[0]["Shift_GraceInTime"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_GraceInTime"]) != string.Empty))
                        {
                            // Grace values are times of day used as durations, for example "00:10"
                            // for ten minutes of grace.
                            strGraceInTime = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_GraceInTime"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_GraceOutTime"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_GraceOutTime"]) != string.Empty))
                        {
                            strGraceOutTime = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_GraceOutTime"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_WorkingDay_OverTime"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_WorkingDay_OverTime"]) != string.Empty))
                        {
                            // Converted to a number and used as the multiplier on working-day
                            // extra minutes.
                            ShiftOT24Hr = Convert.ToDouble(dtbShiftDetails.Rows[0]["Shift_WorkingDay_OverTime"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_MinTimeOT"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_MinTimeOT"]) != string.Empty))
                        {
                            shiftMinTimeOT = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_MinTimeOT"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["shift_FirstHalf_EndTime"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["shift_FirstHalf_EndTime"]) != string.Empty))
                        {
                            // The first-half end and second-half start become reference times when
                            // a half-day leave, permission or closing time cuts the shift.
                            strFirsthalfend = Convert.ToString(dtbShiftDetails.Rows[0]["shift_FirstHalf_EndTime"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"]) != string.Empty))
                        {
                            strSeconfhalfstart = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_MaxTimeOT"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_MaxTimeOT"]) != string.Empty))
                        {
                            shiftMaxTimeOT = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_MaxTimeOT"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]) != string.Empty))
                        {
                            strFirsthalfWrkinghrs = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["Shift_SecondHalfWorkingHours"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]) != string.Empty))
                        {
                            strSecondhalfworkinghrs = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]);
                        }
                        if ((dtbShiftDetails.Rows[0]["ShiftType"] != System.DBNull.Value) && (Convert.ToString(dtbShiftDetails.Rows[0]["ShiftType"]) != string.Empty))
                        {
                            booShiftType = Convert.ToBoolean(dtbShiftDetails.Rows[0]["ShiftType"]);
                        }
                    }
                    // Overtime window bounds as durations: with Shift_MinTimeOT "00:30" and
                    // Shift_MaxTimeOT "04:00" they become 30 and 240 minutes. An unset maximum
                    // stays zero, which caps working-day overtime at zero below.
                    TimeSpan dtminShiftOT = new TimeSpan();
                    TimeSpan dtmaxShiftOT = new TimeSpan();

                    if (shiftMinTimeOT != "00:00")
                    {
                        datTemp = DateTime.Parse(shiftMinTimeOT);
                        dtminShiftOT = datTemp.TimeOfDay;
                    }
                    if (shiftMaxTimeOT != "00:00")
                    {
                        datTemp = DateTime.Parse(shiftMaxTimeOT);
                        dtmaxShiftOT = datTemp.TimeOfDay;
                    }

                    // Sets strStatus to "Y" on a holiday before either punch branch runs, so both
                    // branches treat the day as a holiday.
                    if (intCheckHoliday != 0)
                    {
                        strStatus = "Y";
                        strLeaveandAbsentForOutTime = "Holiday";
                        strLeaveandAbsentForinTime = "Holiday";
                    }

                    // Both punches present: the full calculation of worked, missing, extra and
                    // overtime minutes runs.
                    if ((strInTime != string.Empty) && (strOutTime != string.Empty))
                    {

                        bool booNightShift = false;
                        string strWrkHrs = "00:00";
                        string strMissingHrs = "00:00";
                        string strTotalHrsExtra = "00:00";
                        string str24HOT = "00:00";
                        string strNormOT = "00:00";
                        string strOffOT = "00:00";
                        string strHolOT = "00:00";
                        double dblWorkMinutes = 0;
                        double totalWorkingMinutes = 0;
                        double douHourOT = 0;
                        double dblHoursOT = 0;
                        double freeExtra = 0;
                        double dLateTime = 0;
                        string strtemptime = string.Empty;
                        DateTime dtmShiftStartTime = default(DateTime);
                        DateTime dtmShiftEndTime = default(DateTime);
                        string strShStartAM = null;
                        string strShEndAM = null;

                        // Both shift times are first placed on the processing day; the end is
                        // moved forward below when the shift crosses midnight or lasts 24 hours.
                        dtmShiftStartTime = DateTime.Parse(strCmpDate + " " + shiftStartTime);
                        dtmShiftEndTime = DateTime.Parse(strCmpDate + " " + shiftEndTime);

                        strShStartAM = dtmShiftStartTime.ToString("hh:mm:ss tt");
                        strShEndAM = dtmShiftEndTime.ToString("hh:mm:ss tt");

                        // The 12-hour form "hh:mm:ss tt" puts the designator at characters 9–10,
                        // e.g. "10:00:00 PM". A PM start with an AM end, such as 22:00 to 06:00,
                        // is a night shift and its end moves to the next day. The test reads the
                        // culture's designator text, so it depends on that text being AM or PM.
                        if (strShStartAM.Substring(9, 2) == "PM" && strShEndAM.Substring(9, 2) == "AM")
                        {
                            booNightShift = true;
                            dtmShiftEndTime = dtmShiftEndTime.AddDays(1);
                        }
                        // A 24-hour shift adds a further day; a shift flagged both as night and
                        // 24-hour ends two days after its start date.
                        if (b24HrsShift)
                        {
                            dtmShiftEndTime = dtmShiftEndTime.AddDays(1);
                        }

                        shiftWeekOffOT = inShftWeekOffOverTime;
                        shiftHolidayOT = inShftHolyOverTime;

                        // Minutes actually worked, taken from the punches by
                        // CalculatePhysicalWorkHours; every later comparison is in minutes, and
                        // each branch clamps a negative value to 0 before using it.
                        totalWorkingMinutes = CalculatePhysicalWorkHours(inEmployee_Code_Id, strCmpDate);

                        // Receives the three break windows and the night-shift flag; no value
                        // comes back into this method from the call.
                        CalculateTotalBreakHours(strCmpDate, booNightShift, shiftBreakStartTime1, shiftBreakEndTime1, shiftBreakStartTime2, shiftBreakEndTime2, shiftBreakStartTime3, shiftBreakEndTime3);

                        // Holiday with punches: all worked minutes count as work, and overtime is
                        // their product with the holiday multiplier.
                        if (intCheckHoliday != 0)
                        {
                            strLeaveandAbsentForOutTime = "Holiday";
                            strLeaveandAbsentForinTime = "Holiday";
                            strAttendanceforinTime = "Holiday";
                            strStatus = "Y";

                            if (totalWorkingMinutes < 0)
                            {
                                totalWorkingMinutes = 0;
                            }

                            // Overtime is computed when the employee is eligible for either
                            // overtime or comp-off; otherwise holiday overtime is zero.
                            if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                // With no shift (-1) and a caller flag of "WeeklyOff", the
                                // week-off multiplier replaces the holiday multiplier for this
                                // day.
                                if (intShiftSettingId == -1 && inHolidayOnWeeklyOff == "WeeklyOff")
                                {
                                    shiftHolidayOT = shiftWeekOffOT;
                                }

                                if (shiftHolidayOT != 0)
                                {
                                    // Example: 300 worked minutes at a multiplier of 1.5 gives 450
                                    // overtime minutes before any round-off.
                                    douHourOT = totalWorkingMinutes * shiftHolidayOT;
                                }
                                else
                                {
                                    douHourOT = 0;
                                }
                                if (inIsOTRoundOff == "True")
                                {
                                    // Round-off uses the caller's shift settings id, not the shift
                                    // looked up for this date.
                                    douHourOT = OverTimeRoundOff(douHourOT, inShiftSettingsId, inIsOTRoundOff);
                                }
                                // The holiday overtime text goes to the HolOT column; the minute
                                // value is summed into OtMins later.
                                strHolOT = TimeFormat(douHourOT);
                            }
                            else
                            {
                                strHolOT = "00:00";
                                douHourOT = 0;
                            }

                            // dblWorkMinutes feeds the HrsWork text written later.
                            dblWorkMinutes = totalWorkingMinutes;
                        }
                        else
                        {
                            {
                                int WeekOff = 0;
                                // Checked afresh here; a result of 1 makes the day a weekly off
                                // even when a shift was assigned.
                                WeekOff = CheckAdditionalWeekOff(datInDate, inEmployee_Code_Id);

                                if (intShiftSettingId == -1 || WeekOff == 1)
                                {
                                    double DiffwithBreakDuration = 0;

                                    DiffwithBreakDuration = GetWeeklyOffBreakMins(inEmployee_Id, datInDate.ToString("yyyy-MM-dd"), inEmployee_Code_Id);

                                    if (totalWorkingMinutes < 0)
                                    {
                                        totalWorkingMinutes = 0;
                                    }
                                    // Same eligibility rule as for holidays: overtime or comp-off
                                    // eligibility enables week-off overtime.
                                    if (inOT_Eligible == "True" || InCompoffEligible == "True")
                                    {
                                        if (shiftWeekOffOT != 0)
                                        {
                                            // Week-off overtime is all worked minutes times the
                                            // caller's week-off multiplier, e.g. 240 × 2 = 480.
                                            dblHoursOT = totalWorkingMinutes * shiftWeekOffOT;
                                        }
                                        else
                                        {
                                            dblHoursOT = 0;
                                        }
                                        if (inIsOTRoundOff == "True")
                                        {
                                            dblHoursOT = OverTimeRoundOff(dblHoursOT, inShiftSettingsId, inIsOTRoundOff);
                                        }
                                        strOffOT = TimeFormat(dblHoursOT);
                                    }

                                    else
                                    {
                                        strOffOT = "00:00";
                                        dblHoursOT = 0;
                                    }
                                    // Forcing the shift id to -1 makes the record save with
                                    // Shift_Id -1 and WorkHrs NULL, takes HrsWork from raw minutes
                                    // and counts the whole worked time as extra hours.
                                    intShiftSettingId = -1;
                                    strAttendanceforinTime = "Weekly Off";
                                    strLeaveandAbsentForinTime = "Weekly Off";
                                    strLeaveandAbsentForOutTime = "Weekly Off";
                                    dblWorkMinutes = totalWorkingMinutes;
                                }
                                else if (intShiftSettingId > 0)
                                {
                                    {
                                        //Calculation to check the permission - start

                                        DataTable dtbPermission = new DataTable();

                                        // Regular shift: permission, half-day leave and temporary
                                        // closing times move the reference start and end before
                                        // lateness, early exit and the supposed-to-work time are
                                        // measured.
                                        TimeSpan tsPermission = new TimeSpan();
                                        string sPermission = "00:00";

                                        try
                                        {
                                            // Only the first permission row is used. Its span is
                                            // kept as TimeSpan text, e.g. 10:00 to 11:30 gives
                                            // "01:30:00". A failure here is logged and the
                                            // calculation goes on.
                                            dtbPermission = CheckPermissionAppliedorNot(inEmployee_Code_Id, datInDate);
                                            DateTime startTime = default(DateTime);
                                            DateTime endTime = default(DateTime);

                                            if (dtbPermission.Rows.Count > 0)
                                            {
                                                startTime = DateTime.Parse(Convert.ToString(dtbPermission.Rows[0]["Permission_FromTime"]));
                                                endTime = DateTime.Parse(Convert.ToString(dtbPermission.Rows[0]["Permission_ToTime"]));

                                                tsPermission = endTime.Subtract(startTime);
                                                sPermission = tsPermission.ToString();
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Permission); ProcessRecID : " + inProcess_Rec_ID.ToString()
                                                 + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                                        }
                                        //Calculation to check the permission  - End

                                        string tmpLeaveFirstShift = string.Empty;
                                        // A first-session leave halves the day and moves the
                                        // reference start to the second-half start, so lateness is
                                        // measured from the afternoon.
                                        if (dtbLeave.Rows.Count > 0)
                                        {
                                            if (strLeaveDay == "First Session")
                                            {
                                                dblTotDay = 0.5;
                                                tmpLeaveFirstShift = dtbShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"].ToString();
                                            }
                                        }

                                        // If Session is in First Half and if the Permission is taken during Fornoon Shift 
                                        if (tmpLeaveFirstShift == string.Empty)
                                        {
                                            // Without a first-session leave, a permission can move
                                            // the reference start: ending exactly at the
                                            // first-half end, compared as short time strings,
                                            // moves it to the second-half start; ending at the
                                            // second break's start moves it to that break's end;
                                            // otherwise, if the shift start lies inside the
                                            // permission window held in the class fields, it moves
                                            // to the permission end.
                                            if (dtbPermission.Rows.Count > 0)
                                            {
                                                datTemp = DateTime.Parse(dtbPermission.Rows[0]["Permission_ToTime"].ToString());

                                                if (datTemp.ToShortTimeString() == DateTime.Parse(dtbShiftDetails.Rows[0]["Shift_FirstHalf_EndTime"].ToString()).ToShortTimeString())
                                                {
                                                    tmpLeaveFirstShift = dtbShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"].ToString();
                                                }
                                                else
                                                {
                                                    datTemp = DateTime.Parse(dtbPermission.Rows[0]["Permission_ToTime"].ToString());

                                                    // With an unset second break, "00:00" parses to
                                                    // midnight, so only a permission ending at midnight
                                                    // matches this test.
                                                    if (datTemp.ToShortTimeString() == DateTime.Parse(shiftBreakStartTime2).ToShortTimeString())
                                                    {
                                                        tmpLeaveFirstShift = shiftBreakEndTime2;
                                                    }
                                                    else if ((dtmShiftStartTime >= dtmPermissionFromDateTime) && (dtmShiftStartTime <= dtmPermissionToDateTime))
                                                    {
                                                        tmpLeaveFirstShift = dtbPermission.Rows[0]["Permission_ToTime"].ToString();
                                                    }
                                                }
                                            }
                                        }
                                        // With no leave or permission adjustment the reference
                                        // start is the shift start.
                                        if (tmpLeaveFirstShift == string.Empty)
                                        {
                                            tmpLeaveFirstShift = shiftStartTime;
                                        }

                                        datTemp = DateTime.Parse(tmpLeaveFirstShift);
                                        TimeSpan tmpFirstShiftStartTime = datTemp.TimeOfDay;

                                        // If Session is in First Half and if the Permission is Taken During Fornoon Shift - End
                                        TimeSpan dtmShiftInGraceTime = new TimeSpan();
                                        DateTime dtmShiftBaseStartTimwithDtae;
                                        DateTime dtmShiftStartTimewithdate;
                                        TimeSpan dtmLateTime = new TimeSpan();

                                        // Example: reference start 09:00 and grace "00:10" give a
                                        // cut-off of 09:10. An in-punch of 09:25 is late by 25
                                        // minutes, measured from 09:00 rather than from the
                                        // cut-off; 09:08 is not late.
                                        datTemp = DateTime.Parse(strGraceInTime);
                                        dtmShiftInGraceTime = tmpFirstShiftStartTime.Add(datTemp.TimeOfDay);
                                        // TimeSpan text such as "09:10:00" is appended to the ISO
                                        // date to get a full date-time on the processing day.
                                        dtmShiftBaseStartTimwithDtae = DateTime.Parse(strCmpDate + " " + tmpFirstShiftStartTime.ToString());
                                        dtmShiftStartTimewithdate = DateTime.Parse(strCmpDate + " " + dtmShiftInGraceTime.ToString());

                                        // Keeps the first five characters of the TimeSpan text,
                                        // "hh:mm", before re-parsing, so InTime holds whole
                                        // minutes.
                                        datTemp = DateTime.Parse(InTime.ToString().Substring(0, 5));
                                        InTime = datTemp.TimeOfDay;

                                        // Calculate Late Hrs
                                        if(strStatus != "Y" && strLeaveDay != "Full Day" && lateEntryCalc == 1)
                                        {
                                            // Lateness is counted only on non-holidays, when the
                                            // day is not a full-day leave and lateEntryCalc is 1.
                                            // The comparison uses datInTime with its seconds, not
                                            // the trimmed InTime.
                                            if (datInTime > dtmShiftStartTimewithdate)
                                            {
                                                dtmLateTime = datInTime.Subtract(dtmShiftBaseStartTimwithDtae);
                                                dLateTime = dtmLateTime.TotalMinutes;
                                                lateinMins = double.Parse(dLateTime.ToString());
                                                dtLateInHrs = GetTotalHours(dtmLateTime);
                                            }
                                            else
                                            {
                                                dtLateInHrs = "00:00";
                                                lateinMins = 0;
                                            }
                                        }
                                        else
                                        {
                                            dtLateInHrs = "00:00";
                                            lateinMins = 0;
                                        }

                                        // A second-session leave halves the day and moves the
                                        // reference end to the first-half end, so early exit is
                                        // measured against the morning's end.
                                        string tmpLeaveSecondShift = string.Empty;
                                        if (dtbLeave.Rows.Count > 0)
                                        {
                                            if (strLeaveDay == "Second Session")
                                            {
                                                dblTotDay = 0.5;
                                                tmpLeaveSecondShift = dtbShiftDetails.Rows[0]["Shift_FirstHalf_EndTime"].ToString();
                                            }
                                        }
                                        // Temporary working-day rows for the employee's level can
                                        // impose an earlier closing time. The query depends on
                                        // shift kind: a night shift needs a row starting between
                                        // the shift's start and end dates that also spans the
                                        // start date; a 24-hour shift needs a row starting on the
                                        // start date; any other shift needs a row whose range
                                        // covers the start date. Deleted rows are excluded.
                                        DataTable dtbTempWeekDay = new DataTable();
                                        string strClosingTime = string.Empty;
                                        try
                                        {
                                            string strShiftQuery = string.Empty;
                                            if (booNightShift)
                                            {
                                                strShiftQuery = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                                strShiftQuery = strShiftQuery + " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate between '" + dtmShiftStartTime.ToString("yyyy-MM-dd") + "' and '" + dtmShiftEndTime.ToString("yyyy-MM-dd") + "')";
                                                // Quotes in levelId are doubled so the value stays
                                                // inside its SQL string literal.
                                                strShiftQuery = strShiftQuery + " AND T.IsDeleted = 0 AND TL.LevelId='" + levelId.Replace("'", "''") + "' AND '"+dtmShiftStartTime.ToString("yyyy-MM-dd")+"' Between  T.TempWeekday_FromDate And T.TempWeekday_ToDate " ;
                                            }
                                            else if (b24HrsShift)
                                            {
                                                strShiftQuery = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                                strShiftQuery = strShiftQuery + " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate = '" + dtmShiftStartTime.ToString("yyyy-MM-dd") + "') AND T.IsDeleted = 0 AND TL.LevelId='" + levelId.Replace("'", "''") + "'";
                                            }
                                            else
                                            {
                                                strShiftQuery = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate <= '" + dtmShiftStartTime.ToString("yyyy-MM-dd") + "' and T.TempWeekday_ToDate >= '" + dtmShiftStartTime.ToString("yyyy-MM-dd") + "') AND T.IsDeleted = 0 AND TL.LevelId='" + levelId.Replace("'", "''") + "' ";
                                            }

                                            dtbTempWeekDay = objDatafunction.ExeQuery(strShiftQuery, "TA_Tbl_TemWeekday");

                                            if (dtbTempWeekDay.Rows.Count > 0)
                                            {

                                                for (int tempshift = 0; tempshift < dtbTempWeekDay.Rows.Count; tempshift++)
                                                {

                                                    // ShiftId holds a comma-separated list; a row
                                                    // applies when one entry, compared as exact text,
                                                    // equals the current shift id and the row has a
                                                    // closing time. Entries with spaces around them do
                                                    // not match.
                                                    string[] strShiftIDs = Convert.ToString(dtbTempWeekDay.Rows[tempshift]["ShiftId"]).Split(',');
                                                    bool blnShiftMatch = false;
                                                    for (int j = 0; j < strShiftIDs.Length; j++)
                                                    {
                                                        DateTime Temp = DateTime.Parse(strCmpDate + " " + strFirsthalfend);

                                                        if (dtbTempWeekDay.Rows[tempshift]["ClosingTime"] != System.DBNull.Value && dtbTempWeekDay.Rows[tempshift]["ClosingTime"].ToString() != string.Empty && strShiftIDs[j] == Convert.ToString(intShiftSettingId))
                                                        {
                                                            blnShiftMatch = true;
                                                            break;
                                                        }
                                                    }


                                                    if (blnShiftMatch)
                                                    {
                                                        DateTime dtmClosingFirstHalfDateTime = DateTime.Parse(strCmpDate + " " + strFirsthalfend);


                                                        if (dtbTempWeekDay.Rows[tempshift]["ClosingTime"] != System.DBNull.Value && dtbTempWeekDay.Rows[tempshift]["ClosingTime"].ToString() != string.Empty)
                                                        {
                                                            // The closing time is reduced to short time text; on
                                                            // a night shift an AM closing belongs to the next
                                                            // calendar day.
                                                            datTemp = DateTime.Parse(dtbTempWeekDay.Rows[tempshift]["ClosingTime"].ToString());

                                                            strClosingTime = datTemp.ToShortTimeString();

                                                            //For night shift condition
                                                            if (booNightShift && strClosingTime.Contains("AM"))
                                                            {
                                                                strtemptime = strCmpDate + " " + strClosingTime;
                                                                datTemp = DateTime.Parse(strtemptime);
                                                                datTemp = datTemp.AddDays(1);
                                                                strtemptime = datTemp.ToString();

                                                            }
                                                            else
                                                            {
                                                                strtemptime = strCmpDate + " " + strClosingTime;

                                                            }

                                                            // A closing time outside the shift window is
                                                            // dropped, though the date-time text in strtemptime
                                                            // is kept for the comparison below.
                                                            if (!((dtmShiftStartTime <= DateTime.Parse(strtemptime)) && (dtmShiftEndTime >= DateTime.Parse(strtemptime))))
                                                            {
                                                                strClosingTime = string.Empty;
                                                            }

                                                            // A first-half end in the morning, as on a night
                                                            // shift, is moved to the next day so it compares
                                                            // correctly with a next-day closing time.
                                                            if (strFirsthalfend.Contains("AM"))
                                                            {
                                                                dtmClosingFirstHalfDateTime = dtmClosingFirstHalfDateTime.AddDays(1);
                                                            }



                                                        }

                                                        // If the closing falls at or before the first-half
                                                        // end, by time of day or by full date-time, the
                                                        // second half is marked Present. Later matching rows
                                                        // overwrite strClosingTime and strtemptime, so the
                                                        // last matching row decides.
                                                        if (DateTime.Parse(dtbTempWeekDay.Rows[tempshift]["ClosingTime"].ToString()) <= DateTime.Parse(strFirsthalfend) || DateTime.Parse(strtemptime) <= dtmClosingFirstHalfDateTime)
                                                        {
                                                            strLeaveandAbsentForOutTime = "Present";
                                                        }

                                                    }

                                                }
                                            }


                                        }

                                        catch (Exception ex)
                                        {
                                            // Errors here are logged with the message only, and
                                            // the calculation continues with whatever closing time
                                            // was found before the failure.
                                            WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(TemporaryWeekDay); ProcessRecID : " + inProcess_Rec_ID.ToString()
                                                + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.Message);
                                        }
                                        // The reference end is chosen in order: a second-session
                                        // leave keeps the first-half end; otherwise a temporary
                                        // closing time; otherwise a permission covering the shift
                                        // end moves it to the permission start; otherwise the
                                        // shift end.
                                        if (tmpLeaveSecondShift == string.Empty)
                                        {
                                            if (strClosingTime != string.Empty)
                                            {
                                                tmpLeaveSecondShift = strClosingTime;

                                                // Closing within the first half: expected work
                                                // becomes the first-half working hours minus the
                                                // time cut off. Example: the first half ends 13:00
                                                // with 04:00 working hours and closing is 12:00, so
                                                // 04:00 − 01:00 = 03:00.
                                                if (DateTime.Parse(strtemptime) <= DateTime.Parse(strCmpDate + " " + strFirsthalfend))
                                                {
                                                    DateTime datMinSecondHalfTime = Convert.ToDateTime(dtbShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                                    DateTime datTempShiftEndTime = Convert.ToDateTime(strFirsthalfend);
                                                    DateTime datTempTotalbreakTime = Convert.ToDateTime(tmpLeaveSecondShift);

                                                    TimeSpan tempTimeSpan = datTempShiftEndTime.Subtract(datTempTotalbreakTime);
                                                    DateTime tempTime = Convert.ToDateTime(tempTimeSpan.ToString());
                                                    TimeSpan TotalWorkingHours = datMinSecondHalfTime.Subtract(tempTime);
                                                    datShiftWorkingHours = Convert.ToDateTime(TotalWorkingHours.ToString());
                                                    dteTotalShiftWorkinghrs = GetTotalHours(TotalWorkingHours);
                                                    blnbreakdatachange = true;
                                                }
                                                else
                                                {

                                                   
                                                    // Closing in the second half: expected work is the
                                                    // shift total less the gap from shift end to
                                                    // closing. Example: the shift ends 18:00 with 09:00
                                                    // total and closing is 16:00, so 09:00 − 02:00 =
                                                    // 07:00. The same subtraction is applied to
                                                    // datShiftWorkingHours so later steps see the
                                                    // reduced figure.
                                                    DateTime datInTempTime = Convert.ToDateTime(strShEndAM);
                                                    DateTime datTempTotalbreakTime = Convert.ToDateTime(tmpLeaveSecondShift);

                                                    TimeSpan tempTimeSpan = datInTempTime.Subtract(datTempTotalbreakTime);
                                                    DateTime tempTime = Convert.ToDateTime(tempTimeSpan.ToString());
                                                    TimeSpan TotalWorkingHours = datShiftWorkingHours.Subtract(tempTime);
                                                    dteTotalShiftWorkinghrs = GetTotalHours(TotalWorkingHours);
                                                    blnbreakdatachange = true;
                                                    datShiftWorkingHours = datShiftWorkingHours - Convert.ToDateTime(strShEndAM).Subtract(Convert.ToDateTime(tmpLeaveSecondShift));

                                                }

                                            }
                                            else if (dtbPermission.Rows.Count > 0)
                                            {
                                                // Uses the permission window held in the class
                                                // fields; a permission covering the shift end pulls
                                                // the reference end back to the permission start.
                                                if ((dtmShiftEndTime >= dtmPermissionFromDateTime) && (dtmShiftEndTime <= dtmPermissionToDateTime))
                                                {
                                                    tmpLeaveSecondShift = dtbPermission.Rows[0]["Permission_FromTime"].ToString();
                                                }
                                                else
                                                {
                                                    tmpLeaveSecondShift = shiftEndTime;
                                                }
                                            }
                                            else
                                                tmpLeaveSecondShift = shiftEndTime;
                                        }

                                        // Example: reference end 18:00 and grace-out "00:15" give
                                        // a cut-off of 17:45. An out-punch at 17:30 is 30 minutes
                                        // early, measured from 18:00; one at 17:50 is not early.
                                        datTemp = DateTime.Parse(tmpLeaveSecondShift);
                                        TimeSpan tmpSecondShiftStartTime = datTemp.TimeOfDay;

                                        DateTime datOutGraceTime;
                                        DateTime tmpSecondShiftStartTimewithdate;

                                        datOutGraceTime = new DateTime();
                                        tmpSecondShiftStartTimewithdate = DateTime.Parse(strCmpDate + " " + tmpSecondShiftStartTime.ToString());

                                        if (dtbShiftDetails.Rows[0]["Shift_GraceOutTime"] != System.DBNull.Value && dtbShiftDetails.Rows[0]["Shift_GraceOutTime"].ToString() != string.Empty)
                                            strGraceOutTime = dtbShiftDetails.Rows[0]["Shift_GraceOutTime"].ToString();
                                        datTemp = DateTime.Parse(dtbShiftDetails.Rows[0]["Shift_EndTime"].ToString());
                                        TimeSpan datShiftEndTime = datTemp.TimeOfDay;
                                        datTemp = DateTime.Parse(strCmpDate + " " + strGraceOutTime);

                                        datOutGraceTime = tmpSecondShiftStartTimewithdate.Subtract(datTemp.TimeOfDay);

                                        // On a night shift the reference end and cut-off belong to
                                        // the next day, matching the out-punch date.
                                        if (booNightShift)
                                        {
                                            datOutGraceTime = datOutGraceTime.AddDays(1);
                                            tmpSecondShiftStartTimewithdate = tmpSecondShiftStartTimewithdate.AddDays(1);
                                        }

                                        //Calculate Early Out Hrs
                                        if(strStatus != "Y" && strLeaveDay != "Full Day" && earlyOutCalc == 1)
                                        {

                                            // Early exit is counted only on non-holidays without a
                                            // full-day leave and when earlyOutCalc is 1.
                                            if (datOutTime < datOutGraceTime)
                                            {
                                                dLateTime = 0;
                                                dtmLateTime = tmpSecondShiftStartTimewithdate.Subtract(datOutTime);
                                                dLateTime = dtmLateTime.TotalMinutes;
                                                EarlyOutMins = double.Parse(dLateTime.ToString());
                                                dtEarlyOutHrs = GetTotalHours(dtmLateTime);
                                            }
                                            else
                                            {
                                                dtEarlyOutHrs = "00:00";
                                                EarlyOutMins = 0;
                                            }
                                        }
                                        else
                                        {
                                            dtEarlyOutHrs = "00:00";
                                            EarlyOutMins = 0;

                                        }

                                        // Expected working time is cut for a half-day leave: a
                                        // second-session leave keeps only the first-half hours, a
                                        // first-session leave only the second-half hours; a
                                        // full-day leave leaves it unchanged.
                                        if (dtbLeave.Rows.Count > 0)
                                        {
                                            switch (strLeaveDay)
                                            {
                                                case "Second Session":
                                                    datShiftWorkingHours = Convert.ToDateTime(dtbShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                                    dteTotalShiftWorkinghrs = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                                    break;
                                                case "First Session":
                                                    datShiftWorkingHours = Convert.ToDateTime(dtbShiftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                                    dteTotalShiftWorkinghrs = Convert.ToString(dtbShiftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                                    break;
                                            }
                                        }
                                        else if (dtbPermission.Rows.Count > 0)
                                        {
                                            // With no leave, a permission is subtracted:
                                            // No_Of_Hours when present and non-empty, otherwise
                                            // the To minus From span. Example: 09:00 expected and
                                            // a 01:30 permission leave 07:30.
                                            if (dtbPermission.Rows[0]["No_Of_Hours"] != System.DBNull.Value)
                                            {
                                                if (dtbPermission.Rows[0]["No_Of_Hours"].ToString() != string.Empty)
                                                {
                                                    DateTime dtmPermissiondiff = Convert.ToDateTime(dtbPermission.Rows[0]["No_Of_Hours"].ToString());

                                                    TimeSpan tsTotalHrs = datShiftWorkingHours.Subtract(dtmPermissiondiff);

                                                    datShiftWorkingHours = Convert.ToDateTime(tsTotalHrs.ToString());

                                                    dteTotalShiftWorkinghrs = GetTotalHours(tsTotalHrs);
                                                }

                                                else
                                                {
                                                    DateTime PermissionEndTime = Convert.ToDateTime(dtbPermission.Rows[0]["Permission_ToTime"].ToString());
                                                    DateTime PermissionFromTime = Convert.ToDateTime(dtbPermission.Rows[0]["Permission_FromTime"].ToString());
                                                    TimeSpan Permissiondiff = PermissionEndTime.Subtract(PermissionFromTime);
                                                    DateTime dtmPermissiondiff = Convert.ToDateTime(Permissiondiff.ToString());
                                                    TimeSpan tsTotalHrs = datShiftWorkingHours.Subtract(dtmPermissiondiff);
                                                    datShiftWorkingHours = Convert.ToDateTime(tsTotalHrs.ToString());
                                                    dteTotalShiftWorkinghrs = GetTotalHours(tsTotalHrs);
                                                }
                                            }
                                            else
                                            {
                                                DateTime PermissionEndTime = Convert.ToDateTime(dtbPermission.Rows[0]["Permission_ToTime"].ToString());
                                                DateTime PermissionFromTime = Convert.ToDateTime(dtbPermission.Rows[0]["Permission_FromTime"].ToString());
                                                TimeSpan Permissiondiff = PermissionEndTime.Subtract(PermissionFromTime);
                                                DateTime dtmPermissiondiff = Convert.ToDateTime(Permissiondiff.ToString());
                                                TimeSpan tsTotalHrs = datShiftWorkingHours.Subtract(dtmPermissiondiff);
                                                datShiftWorkingHours = Convert.ToDateTime(tsTotalHrs.ToString());
                                                dteTotalShiftWorkinghrs = GetTotalHours(tsTotalHrs);
                                            }
                                        }


                                        // Time past the reference end is recorded as late exit,
                                        // e.g. a reference of 18:00 and an out-punch at 19:20 give
                                        // 80 minutes; working-day overtime is derived separately
                                        // from the extra minutes below.
                                        if (datOutTime > tmpSecondShiftStartTimewithdate)
                                        {
                                            TimeSpan tsLateOut;
                                            tsLateOut = new TimeSpan();

                                            if(strStatus != "Y")
                                            {
                                                tsLateOut = datOutTime.Subtract(tmpSecondShiftStartTimewithdate);

                                                dLateTime = tsLateOut.TotalMinutes;
                                                LateExitMins = double.Parse(dLateTime.ToString());
                                                strLateExitHrs = GetTotalHours(tsLateOut);
                                            }
                                        }

                                        // Half-shift durations are converted to minutes, so
                                        // "04:00" becomes 240.
                                        double TotalTimeMin = 0;
                                        double dblFirstHalfMins = 0;
                                        double dblSecondHalfMins = 0;
                                        TimeSpan tsHours = datShiftWorkingHours.TimeOfDay;
                                        if (strFirsthalfWrkinghrs != string.Empty)
                                        {
                                            tsHours = TimeSpan.Parse(strFirsthalfWrkinghrs);
                                            dblFirstHalfMins = tsHours.TotalMinutes;
                                        }
                                        if (strSecondhalfworkinghrs != string.Empty)
                                        {
                                            tsHours = TimeSpan.Parse(strSecondhalfworkinghrs);
                                            dblSecondHalfMins = tsHours.TotalMinutes;
                                        }
                                        int intPermissionMins = 0;
                                        if (dtbPermission.Rows.Count > 0)
                                        {
                                            // Permission minutes come from the row's No_Of_Hours
                                            // text.
                                            intPermissionMins = ConvertHoursMinsToMinutes(Convert.ToString(dtbPermission.Rows[0]["No_Of_Hours"]));
                                        }
                                        // Supposed-to-work minutes come from the already adjusted
                                        // expected time, both half lengths, the leave label and
                                        // the permission minutes; everything below compares actual
                                        // minutes against this figure.
                                        TotalTimeMin = CalculateSupposedToWorkHours(datShiftWorkingHours.TimeOfDay, dblFirstHalfMins, dblSecondHalfMins, strLeaveDay, intPermissionMins);

                                        double dblInBreakMins = 0;
                                        double dblOutBreakMins = 0;
                                        double dblPermissionMins = 0;
                                        if (strinbreak != string.Empty)
                                        {
                                            tsHours = TimeSpan.Parse(strinbreak);
                                            dblInBreakMins = tsHours.TotalMinutes;
                                        }
                                        if (stroutbreak != string.Empty)
                                        {
                                            tsHours = TimeSpan.Parse(stroutbreak);
                                            dblOutBreakMins = tsHours.TotalMinutes;
                                        }
                                        // Permission span text such as "01:30:00" is parsed as a
                                        // time of day, giving 90 minutes.
                                        if (sPermission != string.Empty && sPermission != "00:00")
                                        {
                                            datTemp = DateTime.Parse(sPermission);
                                            tsHours = datTemp.TimeOfDay;
                                            dblPermissionMins = tsHours.TotalMinutes;
                                        }

                                        if (totalWorkingMinutes < 0)
                                        {
                                            totalWorkingMinutes = 0;
                                        }

                                        // A day counts as fully worked when actual minutes reach
                                        // the supposed-to-work figure less 10 minutes. Example:
                                        // 480 expected gives a threshold of 470, so 472 worked is
                                        // a full day with freeExtra of −8. When the supposed
                                        // figure is 0 or less, the threshold stays 0 and any
                                        // punched day passes.
                                        int intTolerenceTime = 10;    //Tolerence Time is 10 mins for Flexible Shifts
                                        double dtmShiftHalfwrkMins = 0;

                                        if (TotalTimeMin > 0)
                                            dtmShiftHalfwrkMins = TotalTimeMin - intTolerenceTime > 0 ? TotalTimeMin - intTolerenceTime : 0;
                                        if ((totalWorkingMinutes >= TotalTimeMin) || (totalWorkingMinutes >= dtmShiftHalfwrkMins))
                                        {
                                            // freeExtra is actual minus expected, negative inside
                                            // the tolerance, and becomes the raw working-day
                                            // overtime.
                                            dblWorkMinutes = TotalTimeMin;

                                            freeExtra = totalWorkingMinutes - TotalTimeMin;
                                            // Check for OT calculation
                                            int CompanyId = GetCompanyId(inEmployee_Code_Id, datInDate.ToString("yyyy-MM-dd"));

                                            DataTable dtShiftMinus = new DataTable();
                                            try
                                            {
                                                // Company overtime settings: when AfterShiftTime or
                                                // BeforeShiftTime is "False", minutes worked after
                                                // the reference end or before the reference start
                                                // are taken back out of freeExtra. Example: 560
                                                // worked against 480 gives 80; an arrival at 08:30
                                                // for a 09:00 start with BeforeShiftTime "False"
                                                // leaves 50.
                                                dtShiftMinus = OverTimeStatus(CompanyId);

                                                if (dtShiftMinus != null && dtShiftMinus.Rows.Count > 0)
                                                {
                                                    if (Convert.ToString(dtShiftMinus.Rows[0]["AfterShiftTime"]) == "False" && strStatus != "Y" && datOutTime > tmpSecondShiftStartTimewithdate)
                                                    {
                                                        TimeSpan tsAfterShiftMinus = new TimeSpan();
                                                        tsAfterShiftMinus = datOutTime.Subtract(tmpSecondShiftStartTimewithdate);
                                                        dLateTime = tsAfterShiftMinus.TotalMinutes;
                                                        double dblAfterShiftMins = double.Parse(dLateTime.ToString());

                                                        freeExtra = freeExtra - dblAfterShiftMins;
                                                    }

                                                    if (Convert.ToString(dtShiftMinus.Rows[0]["BeforeShiftTime"]) == "False" && strStatus != "Y" && datInTime < dtmShiftBaseStartTimwithDtae)
                                                    {
                                                        TimeSpan tsBeforeShiftMinus = new TimeSpan();
                                                        tsBeforeShiftMinus = dtmShiftBaseStartTimwithDtae.Subtract(datInTime);
                                                        dLateTime = tsBeforeShiftMinus.TotalMinutes;
                                                        double dblBeforeShiftMins = double.Parse(dLateTime.ToString());
                                                        freeExtra = freeExtra - dblBeforeShiftMins;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failure reading the company settings is logged
                                                // and freeExtra keeps whatever deductions were made
                                                // before it.
                                                WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(ShiftSettings); ProcessRecID : " + inProcess_Rec_ID.ToString()
                                                     + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                                            }

                                            // Both halves become Present here, replacing codes
                                            // from the leave loop and closing-time check; leave
                                            // half codes are put back further down.
                                            strLeaveandAbsentForinTime = "Present";
                                            strLeaveandAbsentForOutTime = "Present";
                                        }
                                        else
                                        {
                                            string strhalfdayyn = "False";

                                            // Short day: missing minutes are expected minus
                                            // actual, e.g. 480 − 400 = 80, and no working-day
                                            // overtime remains.
                                            MissingMins = TotalTimeMin - totalWorkingMinutes;
                                            strMissingHrs = TimeFormat(MissingMins);


                                            freeExtra = 0;

                                            // With half-day attendance on, meeting the first-half
                                            // minutes (e.g. 400 ≥ 240) keeps FN Present and marks
                                            // AN Absent; falling short, or half-day attendance
                                            // being off, marks both halves Absent.
                                            if (inIsHalfDayAttendance == "True")
                                            {
                                                if ((totalWorkingMinutes >= dblFirstHalfMins))
                                                {

                                                    strLeaveandAbsentForinTime = "Present";
                                                    strLeaveandAbsentForOutTime = "Absent";
                                                }
                                                else
                                                {
                                                    strhalfdayyn = "True";
                                                }
                                            }
                                            else
                                            {
                                                strhalfdayyn = "True";
                                            }
                                            if (strhalfdayyn == "True")
                                            {
                                                strLeaveandAbsentForinTime = "Absent";
                                                strLeaveandAbsentForOutTime = "Absent";
                                            }
                                        }

                                        // Leave codes override presence for the covered half: a
                                        // leave category with a type code writes that code, other
                                        // categories write their own text; a first- or
                                        // second-session leave sets TotalDays to 0.5, while a
                                        // full-day leave only sets it to 1 and leaves the half
                                        // codes as they are.
                                        if (dtbLeave.Rows.Count > 0 && strLeaveStatus != string.Empty)
                                        {
                                            if (strLeaveStatus == "Leave")
                                            {
                                                if (strLeaveTypeCode != string.Empty)
                                                {
                                                    switch (strLeaveDay)
                                                    {
                                                        case "Full Day":
                                                            dblTotDay = 1;
                                                            break;
                                                        case "First Session":
                                                            strLeaveandAbsentForinTime = strLeaveTypeCode;
                                                            dblTotDay = 0.5;
                                                            break;
                                                        case "Second Session":
                                                            strLeaveandAbsentForOutTime = strLeaveTypeCode;
                                                            dblTotDay = 0.5;
                                                            break;
                                                    }
                                                    strAttendanceforinTime = strLeaveTypeCode;


                                                }
                                            }
                                            else
                                            {
                                                strAttendanceforinTime = strLeaveStatus;
                                                switch (strLeaveDay)
                                                {
                                                    case "Full Day":
                                                        dblTotDay = 1;
                                                        break;
                                                    case "First Session":
                                                        strLeaveandAbsentForinTime = strLeaveStatus;
                                                        dblTotDay = 0.5;
                                                        break;
                                                    case "Second Session":
                                                        strLeaveandAbsentForOutTime = strLeaveStatus;
                                                        dblTotDay = 0.5;
                                                        break;
                                                }
                                            }
                                        }
                                        // HrsWork is taken from the raw punched minutes, replacing
                                        // the capped value assigned in the fully-worked case.
                                        dblWorkMinutes = totalWorkingMinutes;
                                        if (inOT_Eligible == "True" || InCompoffEligible == "True")
                                        {
                                            // Working-day overtime applies only when eligible and
                                            // the shift multiplier is non-zero; otherwise
                                            // freeExtra is zeroed so it adds nothing to OtMins.
                                            if (ShiftOT24Hr != 0)
                                            {
                                                double douMaxOT = 0;
                                                string strOTApplicable = "N";


                                                double douMinOT = dtminShiftOT.TotalMinutes;

                                                douMaxOT = dtmaxShiftOT.TotalMinutes;

                                                // Window rule: extra minutes inside [min, max] count
                                                // as they are, above max they are capped at max,
                                                // below min they are dropped. Example: min 30, max
                                                // 240, multiplier 1.5: 300 extra becomes 240 × 1.5 =
                                                // 360, while 20 extra becomes 0. With max unset (0),
                                                // any non-negative extra is capped to 0.
                                                if ((douMinOT <= freeExtra) && (freeExtra <= douMaxOT))
                                                {
                                                    strOTApplicable = "Y";
                                                }
                                                else
                                                {

                                                    if (freeExtra >= douMaxOT)
                                                    {
                                                        freeExtra = douMaxOT;
                                                        strOTApplicable = "Y";
                                                    }
                                                }
                                                if (strOTApplicable == "Y")
                                                {
                                                    if (ShiftOT24Hr != 0)
                                                        freeExtra *= ShiftOT24Hr;
                                                    else
                                                        freeExtra = 0;
                                                    if (inIsOTRoundOff == "True")
                                                    {
                                                        freeExtra = OverTimeRoundOff(freeExtra, inShiftSettingsId, inIsOTRoundOff);
                                                    }
                                                    // The NormOT column receives the final working-day
                                                    // overtime as hours and minutes text.
                                                    strNormOT = ConvertMinutesToHoursMins(freeExtra);
                                                }
                                                else
                                                    freeExtra = 0;

                                            }
                                            else
                                                freeExtra = 0;

                                        }
                                        else
                                            freeExtra = 0;
                                    }
                                }
                            }

                        }

                        // Worked-hours text comes from the minutes chosen above; a weekly-off day
                        // takes raw minutes directly.
                        strWrkHrs = ConvertMinutesToHoursMins(dblWorkMinutes);

                        if (intShiftSettingId == -1)
                        {
                            strWrkHrs = ConvertMinutesToHoursMins(totalWorkingMinutes);
                        }


                        TimeSpan WrkHrs = new TimeSpan();
                        TimeSpan tsShiftWorkTime = new TimeSpan();
                        TimeSpan tsExtraHrs = new TimeSpan();

                        double dblExtraMins = 0;

                        // Converted to text and back so the extra-hours comparison works from the
                        // same figure that is written as HrsWork.
                        WrkHrs = TimeSpan.FromMinutes(ConvertHoursMinsToMinutes(strWrkHrs));


                        // On a working shift outside holidays, extra hours are only the part above
                        // expected work, e.g. 09:40 worked against 09:00 gives 00:40, i.e. 40
                        // minutes; on weekly off or holiday the whole worked time counts as extra.
                        if (intShiftSettingId != -1 && strStatus != "Y")
                        {
                            tsShiftWorkTime = datShiftWorkingHours.TimeOfDay;

                            if (WrkHrs > tsShiftWorkTime)
                            {
                                tsExtraHrs = WrkHrs - tsShiftWorkTime;
                                strTotalHrsExtra = GetTotalHours(tsExtraHrs);
                                dblExtraMins = ConvertHoursMinsToMinutes(strTotalHrsExtra);
                            }
                        }
                        else
                        {
                            tsExtraHrs = WrkHrs;
                            strTotalHrsExtra = GetTotalHours(tsExtraHrs);
                            dblExtraMins = ConvertHoursMinsToMinutes(strTotalHrsExtra);
                        }

                        double dOtMins = 0;

                        // At most one of the three sources is non-zero, since holiday, week-off
                        // and working-day overtime are set in exclusive branches. The sum is
                        // rounded to whole minutes for OtMins and for the overtime-status choice.
                        dOtMins = Math.Round(douHourOT + dblHoursOT + freeExtra, 0);

                        // When the caller passes status "BL", ResetBonusLeave runs before the
                        // row's Status is set to NULL by the update.
                        if (inStatus == "BL")
                        {
                            ResetBonusLeave(inEmployee_Code_Id, datInDate);
                        }
                        string strOverTimeStatusQry = string.Empty;
                        try
                        {
                            // The UPDATE is assembled as text; minute columns are clamped at 0,
                            // and free text such as codes and punch types has single quotes
                            // doubled so each value stays inside its SQL string literal.
                            string strSql = "UPDATE TA_Tbl_ProcessedData SET InTime = '" + strInTime + "',OutTime = '" + strOutTime
                                + "',Shift_Id = " + intShiftSettingId + ",LateIn = '" + dtLateInHrs + "',LateInMins = " + (lateinMins > 0 ? lateinMins : 0).ToString() + ",EarlyOut = '" + dtEarlyOutHrs + "',EarlyOutMins = " + (EarlyOutMins > 0 ? EarlyOutMins : 0).ToString() + ",HrsOT = '" + str24HOT + "', NormOT = '" + strNormOT + "',Status = NULL,";

                            // A day with no positive worked minutes writes "00:00" rather than the
                            // computed text.
                            if (totalWorkingMinutes > 0)
                            {
                                strSql = strSql + "HrsWork =N'" + strWrkHrs + "',";
                            }
                            else
                            {
                                strSql = strSql + "HrsWork =N'00:00',";
                            }
                            // Attendance is written as Present whenever both punches exist; the FN
                            // and AN codes carry holiday, leave, weekly-off or absence.
                            strSql = strSql + "OffOT = '" + strOffOT + "', HolOT = '" + strHolOT + "', Attendance =N'Present',"
                            + " FNAttendanceCode=N'" + strLeaveandAbsentForinTime.Replace("'", "''") + "' , ANAttendanceCode=N'" + strLeaveandAbsentForOutTime.Replace("'", "''") + "',";
                            // Break and lunch columns are zeroed for flexible shifts.
                            strSql = strSql  + "BreakHrs = '00:00',";
                            strSql = strSql + "LunchHrs = '00:00',";
                            strSql = strSql + "HoursWorkInMins = '" + (totalWorkingMinutes > 0 ? totalWorkingMinutes : 0).ToString() + "',";
                            strSql = strSql + "BreakHrsInMins = '0',";
                            strSql = strSql + "LunchHrsInMins = '0',";
                            strSql = strSql + "YearSettingId = '" + intYearSettingId.ToString() + "',";
                            // Indate and Outdate receive the culture's short date text derived
                            // from the punches.
                            strSql = strSql + " Indate='" + strInTimeDate + "' , Outdate='" + strOutTimeDate + "',";
                            strSql = strSql + " Inpunch='" + strInPunchType.Replace("'", "''") + "' , Outpunch='" + strOutPunchType.Replace("'", "''") + "',";
                            // On a working shift, WorkHrs is 00:00 for a full-day leave, the
                            // closing-time figure when one applied, and otherwise
                            // datShiftWorkingHours as zero-padded hours and minutes, e.g. hour 7,
                            // minute 5 gives "07:05". Shift times are rewritten as "hh:mm tt",
                            // e.g. "10:00 PM".
                            if (intShiftSettingId > 0)
                            {
                                if (strShStartAM != "")
                                {
                                    strSql = strSql + "Shift_StartTime = '" + DateTime.Parse(strShStartAM).ToString("hh:mm tt") + "',";
                                }
                                if (strShEndAM != "")
                                {
                                    strSql = strSql + "Shift_EndTime = '" + DateTime.Parse(strShEndAM).ToString("hh:mm tt") + "',";
                                }
                                string tmpHrs = string.Empty;
                                string tmpMins = string.Empty;
                                if (strLeaveDay == "Full Day")
                                {
                                    strSql = strSql + "WorkHrs = '00:00'";
                                }
                                else if (blnbreakdatachange)
                                {
                                    strSql = strSql + "WorkHrs = '" + dteTotalShiftWorkinghrs + "'";
                                }
                                else
                                {
                                    tmpHrs = datShiftWorkingHours.Hour.ToString().Length <= 1 ? "0" + datShiftWorkingHours.Hour.ToString() : datShiftWorkingHours.Hour.ToString();
                                    tmpMins= datShiftWorkingHours.Minute.ToString().Length <= 1 ? "0" + datShiftWorkingHours.Minute.ToString() : datShiftWorkingHours.Minute.ToString();
                                    strSql = strSql + "WorkHrs = '" + tmpHrs + ":" + tmpMins + "'";
                                }
                            }
                            else
                            {
                                // Without a working shift WorkHrs is NULL; shift times are still
                                // written from the parsed strings.
                                if (strShStartAM != "")
                                {
                                    strSql = strSql + "Shift_StartTime = '" + DateTime.Parse(strShStartAM).ToString("hh:mm tt") + "',";
                                }
                                if (strShEndAM != "")
                                {
                                    strSql = strSql + "Shift_EndTime = '" + DateTime.Parse(strShEndAM).ToString("hh:mm tt") + "',";
                                }
                                strSql = strSql + "WorkHrs = NULL";
                            }

                            DataTable dtOverTimeStatus = new DataTable();
                            // With overtime and a non-empty service-wide status, dual eligibility
                            // keeps an existing TA_Tbl_OverTimeStatus value through a subquery or
                            // defaults to Pending, while single eligibility takes the service-wide
                            // status. Without overtime, or with an empty service-wide status, dual
                            // eligibility follows the same keep-or-Pending rule and single
                            // eligibility clears the status. With neither eligibility the column
                            // is left untouched.
                            if (dOtMins > 0 && gStrOverTimeStatus != string.Empty)
                            {
                                if (inOT_Eligible == "True" && InCompoffEligible == "True")
                                {
                                    strOverTimeStatusQry = "select * from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID;

                                    dtOverTimeStatus = objDatafunction.ExeQuery(strOverTimeStatusQry, "TA_Tbl_OverTimeStatus");

                                    if (dtOverTimeStatus.Rows.Count > 0)
                                    {
                                        strSql = strSql + ",OvertimeStatus = (select OverTimeStatus from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + ")";
                                    }
                                    else
                                    {
                                        strSql = strSql + ",OvertimeStatus = 'Pending'";
                                    }
                                }
                                else if (inOT_Eligible == "True" || InCompoffEligible == "True")
                                {

                                    strSql = strSql + ",OvertimeStatus = '" + gStrOverTimeStatus.Replace("'", "''") + "'";
                                }
                            }
                            else if (inOT_Eligible == "True" && InCompoffEligible == "True")
                            {
                                strOverTimeStatusQry = "select * from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID;
                                dtOverTimeStatus = objDatafunction.ExeQuery(strOverTimeStatusQry, "TA_Tbl_OverTimeStatus");

                                if (dtOverTimeStatus.Rows.Count > 0)
                                {
                                    strSql = strSql + ",OvertimeStatus = (select OverTimeStatus from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + ")";
                                }
                                else
                                {
                                    strSql = strSql + ",OvertimeStatus = 'Pending'";
                                }
                            }
                            else if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                strSql = strSql + ",OvertimeStatus =NULL";
                            }

                            // The early-entry and late-exit flags are stored as 1 or 0 exactly as
                            // the caller passed them.
                            if (EarlyEntryCalc == 1)
                            {
                                strSql = strSql + ",EarlyEntry = 1";
                            }
                            else
                            {
                                strSql = strSql + ",EarlyEntry = 0";
                            }
                            if (lateExitCalc == 1)
                            {
                                strSql = strSql + ",LateExit = 1";
                            }
                            else
                            {
                                strSql = strSql + ",LateExit = 0";
                            }
                             // Extra minutes, OtMins and TotalDays are clamped at 0; ProcessFlag
                             // is set to 1 on both update paths.
                             strSql = strSql + ",HrsLess = '" + strMissingHrs + "',HrsExtra = '" + strTotalHrsExtra + "',ExtraMins = " + (dblExtraMins > 0 ? dblExtraMins : 0).ToString() + ",OtMins = " + (dOtMins > 0 ? dOtMins : 0).ToString() + ",TotalDays = " + (dblTotDay > 0 ? dblTotDay : 0).ToString() + ",LeaveCode = '" + Fnleavecategory.Replace("'", "''") + "',ProcessFlag = 1 ";
                                strSql = strSql + ",LateExitHours ='" + strLateExitHrs + "'";
                                strSql = strSql + ",LateExitMins =" + (LateExitMins > 0 ? LateExitMins : 0).ToString();
                                // LessHoursInMins is stored as quoted text, clamped at 0 like the
                                // other minute columns.
                                strSql = strSql + ",LessHoursInMins = '" + (MissingMins > 0 ? MissingMins : 0).ToString() + "'";
                            strSql = strSql + ",Level_Id='" + levelId.Replace("'", "''") + "'";
                                // Only the row for this process record is updated.
                                strSql = strSql + " WHERE Process_Rec_ID = " + inProcess_Rec_ID;

                            if (strSql != string.Empty)
                            {
                                // The finished statement is passed as the single @UpdateQuery
                                // parameter of Proc_Ta_UpdateProcessedDataForService rather than
                                // executed directly.
                                OleDbParameter p1 = new OleDbParameter("@UpdateQuery", strSql);
                                OleDbParameter[] p = { p1 };
                                objDatafunction.SP_Execute(p, "Proc_Ta_UpdateProcessedDataForService");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed write is logged and processing still continues to the
                            // late-in update.
                            WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData1); ProcessRecID : " + inProcess_Rec_ID.ToString()
                                    + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                        }

                    }
                    else
                    {
                        // One punch only: the day starts Absent and may be relabelled Weekly Off
                        // or Holiday; no worked-hour or overtime figures are produced.
                        string strShiftstartTime = string.Empty;
                        string strShiftendTime = string.Empty;

                        strLeaveandAbsentForinTime = "Absent";
                        strLeaveandAbsentForOutTime = "Absent";
                        strAttendanceforinTime = "Absent";

                        // Shift times and lateness are computed only for a real shift on a
                        // non-holiday; otherwise the shift time strings stay empty and no shift
                        // times are written.
                        if (intShiftSettingId != -1 && intShiftSettingId != 0 && strStatus != "Y")
                        {

                            DateTime dtmShiftStartTime = default(DateTime);
                            DateTime dtmShiftEndTime = default(DateTime);

                            dtmShiftStartTime = DateTime.Parse(strCmpDate + " " + shiftStartTime);
                            dtmShiftEndTime = DateTime.Parse(strCmpDate + " " + shiftEndTime);

                            strShiftstartTime = dtmShiftStartTime.ToString("hh:mm:ss tt");
                            strShiftendTime = dtmShiftEndTime.ToString("hh:mm:ss tt");

                            // Same night-shift test as on the two-punch path: a PM start with an
                            // AM end moves the end to the next day.
                            if (strShiftstartTime.Substring(9, 2) == "PM" && strShiftendTime.Substring(9, 2) == "AM")
                            {
                                dtmShiftEndTime = dtmShiftEndTime.AddDays(1);
                            }
                            if (b24HrsShift)
                            {
                                dtmShiftEndTime = dtmShiftEndTime.AddDays(1);
                            }

                            // Lateness is computed only for an in-punch without an out-punch;
                            // CalculateLateEntry receives the shift start, grace, second-half
                            // start and both forms of the in-time.
                            if (blnInTimeAvailable && !blnOutTimeAvailable)
                            {
                                TimeSpan dtLateArrivalTime = new TimeSpan();

                                if (strInTime == string.Empty)
                                {
                                    // Falls back to the caller's in-time text if the punch lookup
                                    // gave none.
                                    strInTime = inInTime;
                                }

                                if (lateEntryCalc == 1)
                                {
                                    dtLateArrivalTime = CalculateLateEntry(inEmployee_Code_Id, datInDate, shiftStartTime, strGraceInTime, strSeconfhalfstart, InTime, datInTime, strCmpDate);

                                    // The late duration is stored both as minutes and as hours
                                    // text for the LateInMins and LateIn columns.
                                    lateinMins = dtLateArrivalTime.TotalMinutes;
                                    lateinMins = double.Parse(lateinMins.ToString());
                                    dtLateInHrs = GetTotalHours(dtLateArrivalTime);
                                }
                                else
                                {
                                    lateinMins = 0;
                                    dtLateInHrs = "00:00";
                                }
                            }
                        }
                        // Weekly off, then holiday, override the Absent default; holiday is
                        // applied last, so it wins over weekly off.
                        if (intShiftSettingId == -1)
                        {
                            strAttendanceforinTime = "Weekly Off";
                            strLeaveandAbsentForinTime = "Weekly Off";
                            strLeaveandAbsentForOutTime = "Weekly Off";
                        }
                        if (strStatus == "Y")
                        {
                            strAttendanceforinTime = "Holiday";
                            strLeaveandAbsentForinTime = "Holiday";
                            strLeaveandAbsentForOutTime = "Holiday";
                        }

                        try
                        {
                            string strUpdateSqlForPunchesIn = string.Empty;

                            strUpdateSqlForPunchesIn = "UPDATE TA_Tbl_ProcessedData SET Shift_Id = " + intShiftSettingId;
                            // A missing in-punch clears the in-time columns and lateness; a
                            // missing out-punch clears out-time, early-out, extra-hours and all
                            // overtime columns, since none can be worked out from one punch.
                            if (strInTime == string.Empty)
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",InTime = NULL,LateIn='00:00',LateInMins=0";
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Indate=NULL";
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Inpunch=NULL";
                            }
                            else
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",InTime = '" + strInTime.Replace("'", "''") + "',LateIn = '" + dtLateInHrs + "',LateInMins = " + lateinMins.ToString();
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Indate='" + strInTimeDate + "'";
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Inpunch='" + strInPunchType.Replace("'", "''") + "' ";
                            }
                            if (strOutTime == string.Empty)
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",OutTime = NULL,EarlyOut='00:00',EarlyOutMins=0,HrsExtra='00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT='00:00',OffOT='00:00',HolOT='00:00'";
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Outdate=NULL";
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Outpunch=NULL";
                            }
                            else
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",OutTime = '" + strOutTime + "'";
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Outdate='" + strOutTimeDate + "'";
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + " ,Outpunch='" + strOutPunchType.Replace("'", "''") + "'";
                            }

                            // Any punch clears Status, resetting bonus leave first when the caller
                            // passed "BL".
                            if (strInTime != string.Empty || strOutTime != string.Empty)
                            {
                                if (inStatus == "BL")
                                {
                                    ResetBonusLeave(inEmployee_Code_Id, datInDate);
                                }
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",Status = NULL";
                            }
                            else if (strInTime == string.Empty && strOutTime == string.Empty && inStatus == "BL")
                            {
                                // With no punches and status "BL", the label is chosen in order
                                // holiday, weekly off, leave, else Present on both halves; each
                                // labelled case clears Status and resets bonus leave, while the
                                // last case leaves Status alone.
                                if (intCheckHoliday != 0)
                                {
                                    strAttendanceforinTime = "Holiday";
                                    strLeaveandAbsentForinTime = "Holiday";
                                    strLeaveandAbsentForOutTime = "Holiday";
                                    strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",Status = NULL";
                                    ResetBonusLeave(inEmployee_Code_Id, datInDate);
                                }
                                else if (intShiftSettingId == -1)
                                {
                                    strAttendanceforinTime = "Weekly Off";
                                    strLeaveandAbsentForinTime = "Weekly Off";
                                    strLeaveandAbsentForOutTime = "Weekly Off";
                                    strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",Status = NULL";
                                    ResetBonusLeave(inEmployee_Code_Id, datInDate);
                                }
                                else if (dtbLeave.Rows.Count > 0)
                                {
                                    // Same leave mapping as on the two-punch path: a type code or
                                    // the category text goes to the covered half, and half-day
                                    // leave sets TotalDays to 0.5.
                                    if (strLeaveStatus != string.Empty)
                                    {
                                        if (strLeaveStatus == "Leave")
                                        {
                                            if (strLeaveTypeCode != string.Empty)
                                            {
                                                switch (strLeaveDay)
                                                {
                                                    case "Full Day":
                                                        dblTotDay = 1;
                                                        break;
                                                    case "First Session":
                                                        strLeaveandAbsentForinTime = strLeaveTypeCode;
                                                        dblTotDay = 0.5;
                                                        break;
                                                    case "Second Session":
                                                        strLeaveandAbsentForOutTime = strLeaveTypeCode;
                                                        dblTotDay = 0.5;
                                                        break;
                                                }
                                                strAttendanceforinTime = strLeaveTypeCode;
                                            }
                                        }
                                        else
                                        {
                                            strAttendanceforinTime = strLeaveStatus;
                                            switch (strLeaveDay)
                                            {
                                                case "Full Day":
                                                    dblTotDay = 1;
                                                    break;
                                                case "First Session":
                                                    strLeaveandAbsentForinTime = strLeaveStatus;
                                                    dblTotDay = 0.5;
                                                    break;
                                                case "Second Session":
                                                    strLeaveandAbsentForOutTime = strLeaveStatus;
                                                    dblTotDay = 0.5;
                                                    break;
                                            }
                                        }
                                    }
                                    // LeaveCode receives Fnleavecategory, which this method leaves
                                    // empty.
                                    strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LeaveCode = '" + Fnleavecategory.Replace("'", "''") + "',Status = NULL";
                                    ResetBonusLeave(inEmployee_Code_Id, datInDate);
                                }
                                else
                                {
                                    strLeaveandAbsentForinTime = "Present";
                                    strLeaveandAbsentForOutTime = "Present";
                                }
                            }

                            if (EarlyEntryCalc == 1)
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",EarlyEntry = 1";
                            }
                            else
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",EarlyEntry = 0";
                            }
                            if (lateExitCalc == 1)
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LateExit = 1";
                            }
                            else
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LateExit = 0";
                            }
                            // When early-out calculation is off, an out-punch day has its
                            // early-out columns zeroed; otherwise they are left as stored.
                            if (earlyOutCalc == 0 && strOutTime != string.Empty)
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",EarlyOut = '00:00',EarlyOutMins=0";
                            }

                            // For a real shift, WorkHrs is the expected working time in 24-hour
                            // "HH:mm" form, e.g. "09:00"; otherwise it is NULL.
                            if (intShiftSettingId > 0)
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",WorkHrs = '" + datShiftWorkingHours.ToString("HH:mm") + "'";
                                if (strShiftstartTime != "")
                                {
                                    strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",Shift_StartTime = '" + DateTime.Parse(strShiftstartTime).ToString("hh:mm tt") + "'";
                                }
                                if (strShiftendTime != "")
                                {
                                    strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",Shift_EndTime = '" + DateTime.Parse(strShiftendTime).ToString("hh:mm tt") + "'";
                                }
                            }
                            else
                            {
                                strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",WorkHrs = NULL";
                                if (strShiftstartTime != "")
                                {
                                    strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",Shift_StartTime = '" + DateTime.Parse(strShiftstartTime).ToString("hh:mm tt") + "'";
                                }
                                if (strShiftendTime != "")
                                {
                                    strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",Shift_EndTime = '" + DateTime.Parse(strShiftendTime).ToString("hh:mm tt") + "'";
                                }
                            }

                            // Hour totals are reset: this path writes no worked hours, so HrsWork
                            // is NULL, HoursWorkInMins is 0 and MissingMins is still 0 here.
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",HrsLess ='00:00'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LateExitHours ='" + strLateExitHrs + "'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LateExitMins =" + LateExitMins.ToString();
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LessHoursInMins = '" + MissingMins.ToString() + "'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",BreakHrs = '00:00'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LunchHrs = '00:00'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",HoursWorkInMins = '0'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",BreakHrsInMins = '0'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",LunchHrsInMins = '0'";
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",YearSettingId = '" + intYearSettingId.ToString() + "'";
                            // Attendance takes the Absent, Weekly Off, Holiday or leave label
                            // chosen above, unlike the fixed Present written on the two-punch
                            // path.
                            strUpdateSqlForPunchesIn = strUpdateSqlForPunchesIn + ",HrsWork = NULL,Attendance =N'" + strAttendanceforinTime.Replace("'", "''")
                                + "',FNAttendanceCode =N'" + strLeaveandAbsentForinTime.Replace("'", "''") + "',ANAttendanceCode =N'" + strLeaveandAbsentForOutTime.Replace("'", "''") + "',TotalDays = " + dblTotDay.ToString()
                                + ",ProcessFlag = 1 WHERE Process_Rec_ID = " + inProcess_Rec_ID;

                            if (strUpdateSqlForPunchesIn != string.Empty)
                            {
                                // Sent through the same stored procedure and parameter name as the
                                // two-punch update.
                                OleDbParameter p2 = new OleDbParameter("@UpdateQuery", strUpdateSqlForPunchesIn);
                                OleDbParameter[] p1 = { p2 };
                                objDatafunction.SP_Execute(p1, "Proc_Ta_UpdateProcessedDataForService");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed write is logged and the late-in update below still runs.
                            WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData2); ProcessRecID : " + inProcess_Rec_ID.ToString()
                                    + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
                        }
                    }

                    // Runs after either punch branch, including when its update failed and was
                    // only logged.
                    UpdateAttendanceLateIn(inEmployee_Code_Id, datInDate, gintCompanyId);
                }
                else
                {
                    // No punches at all: the day's shift, holiday, additional week-off and leave
                    // results are handed over so that handler can write the record.
                    UpdateAttendance_PunchesNotAvailed(inProcess_Rec_ID, inEmployee_Id, inEmployee_Code_Id, inDate,
                        blnbreakdatachange, intYearSettingId, intShiftSettingId, datInDate, dtbShiftDetails, datShiftWorkingHours, dteTotalShiftWorkinghrs, intAdditionalWeekOff, intCheckHoliday, dtbLeave,
                     EarlyEntryCalc, lateExitCalc, Fnleavecategory, strLeaveStatus);
                }
                // Runs after every branch that did not return early; the returns after shift,
                // leave or punch lookup failures and the outer catch all skip it.
                UpdateAttendanceAsAbsentOnOffAndHolidayDates(inEmployee_Code_Id, datInDate, gintCompanyId);
            }
            catch (Exception ex)
            {
                // The full exception text, with record, employee and date, goes to the event log;
                // the method then ends without rethrowing.
                WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(); ProcessRecID : " + inProcess_Rec_ID.ToString()
                                   + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());

            }
        }
    }

}
