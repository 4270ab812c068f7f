/*
 * Works out one employee's attendance for one date under a fixed shift, and stores it by updating
 * that process record's TA_Tbl_ProcessedData row through Proc_Ta_UpdateProcessedDataForService.
 * NonFlexibleHoursCalculation first settles the day type (holiday, weekly off or working shift)
 * and any leave halves. It then reads the first-in and last-out punches and takes one of three
 * paths. Both punches give a full computation of worked minutes, breaks, lunch, permission,
 * late-in, early-out and overtime; a single punch stores times and attendance halves only; no
 * punch hands the gathered context to UpdateAttendance_PunchesNotAvailed. Overtime results come
 * back from GetOvertimeDetails through shared fields (strNormalOT, NormalOTmins and the special OT
 * pairs), and permission data also lives in class fields. A failure inside an inner handler is
 * logged and ends the call without the row's UPDATE, while anything raised outside those handlers
 * reaches the outer handler, which marks the record as skipped.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ServiceProcess;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Most inputs arrive as text. inDate is parsed as the processing date; inOT_Eligible and
        /// InCompoffEligible are compared with the literal "True", inHolidayOnWeeklyOff with
        /// "WeeklyOff" and inStatus with "BL". inShftWeekOffOverTime and inShftHolyOverTime are the
        /// overtime values handed to GetOvertimeDetails for weekly-off and holiday work, together
        /// with inIsOTRoundOff and inShiftSettingsId. inInTime serves only as a fallback in-time in
        /// the single-punch path, and levelId is written to Level_Id and used in the temporary
        /// weekday query.
        /// </summary>
        private void NonFlexibleHoursCalculation(long inProcess_Rec_ID, int inEmployee_Id, string inEmployee_Code_Id, string inDate, string inInTime, string inOT_Eligible, string inStatus, double inShftWeekOffOverTime, double inShftHolyOverTime, string inHolidayOnWeeklyOff, long inShiftSettingsId, string inIsOTRoundOff, string levelId, string InCompoffEligible, int EarlyEntryCalc, int lateExitCalc)
        {
            try
            {
                // GetOvertimeDetails leaves its results in these shared fields, and the final
                // UPDATE reads the special OT pairs on every punch path. They are cleared first so
                // that a record with no overtime call does not store the figures left by whichever
                // record was processed before it.
                NormalOTmins = 0;
                Spec_OTmins1 = 0;
                Spec_OTmins2 = 0;
                strspecialOT1 = "00:00";
                strspecialOT2 = "00:00";
                strNormalOT = "00:00";

                bool blnIsFirstIn = false;
                bool blnIsLastOut = false;
                bool blnShiftMidNight = false;
                bool blnVerifySecondHalf = false;
                string attendance = string.Empty;
                // fnAttendance tracks the first half and anAttendance the second half, as the
                // leave-session mapping below shows. Both start as Absent; later steps overwrite
                // them with Holiday, Weekly Off, a leave code or Present, and both are written to
                // FNAttendanceCode and ANAttendanceCode.
                string fnAttendance = "Absent";
                string anAttendance = "Absent";

                DateTime dtmShFirstHalfEndTm = new DateTime();
                DateTime dtmShSecondHalfBegTm = new DateTime();
                DataTable dtOTsetting = new DataTable();
                string shiftstartTime = string.Empty;
                string strShiftFirstHalfEndTime = string.Empty;
                string strLeaveType = string.Empty;
                string strLeaveCategory = string.Empty;
                string strLeaveCode = string.Empty;

                int intActiveSettingId = 0;
                int intShiftID = 0;
                DateTime dtmShTotalWorkingHrs = new DateTime();

                DataTable dtableShiftDetails = new DataTable();

                DateTime shiftEndingDateTime = new DateTime();
                // Text form of the expected working hours. In the both-punches path it reaches
                // WorkHrs only when blnVerifySecondHalf has been set by a closing-time adjustment;
                // it is also handed to UpdateAttendance_PunchesNotAvailed when there are no
                // punches.
                String shedule_clockDate = "00:00";
                // Never changed in this method, so the straight-shift presence test below compares
                // the worked span with zero minutes.
                String strMinPresentTime = "00:00";

                // Despite its name this holds the processing date at midnight. Every per-day
                // lookup below (year setting, extra weekly off, shift, leave, permission, level)
                // is keyed on it, and dateString, its yyyy-MM-dd text, is used to place clock
                // times on the same day.
                dtmShTotalWorkingHrs = System.DateTime.Parse(inDate);
                // The year setting found for the date is written to YearSettingId on both punch
                // paths and passed on when there are no punches.
                intActiveSettingId = GetYearSettingId(dtmShTotalWorkingHrs);
                string dateString = string.Empty;
                dateString = dtmShTotalWorkingHrs.ToString("yyyy-MM-dd");
                int iPerWeekOff = 0;
                // The result is compared with 0 and 1 below. 0 lets the day count as an ordinary
                // working day; 1 turns it into a weekly off even when a shift is assigned, and
                // later forces the shift id to -1.
                iPerWeekOff = CheckAdditionalWeekOff(dtmShTotalWorkingHrs, inEmployee_Code_Id);
                /* Getting Shift Id for the Respective Employee*/
                intShiftID = GetShiftId(inEmployee_Id, dtmShTotalWorkingHrs, inEmployee_Code_Id);
                int intCheckHoliday = 0;
                // Holiday lookup with holiday type "G". A failure here is logged and the method
                // returns, so no UPDATE is sent and the closing attendance calls at the end do not
                // run for this record.
                try
                {
                    // OleDb binds parameters by position, so the order date, holiday type,
                    // employee id must match the procedure's parameter list; the date goes in as
                    // yyyy-MM-dd text.
                    OleDbParameter prmDateParam = new OleDbParameter("@FromDate", dateString);
                    OleDbParameter prmHolidayType = new OleDbParameter("@HolidayType", "G");
                    OleDbParameter prmEmployeeAutoId = new OleDbParameter("@EmployeeAutoId", inEmployee_Id);
                    OleDbParameter[] prmarraySP = { prmDateParam, prmHolidayType, prmEmployeeAutoId };
                    intCheckHoliday = objDatafunction.SP_ExecuteWithReturn(prmarraySP, "Proc_TA_CheckHolidayForService");
                    // Any nonzero result marks both halves Holiday. Later decisions on holiday
                    // overtime and flags use intCheckHoliday and strIsHoliday, not these strings.
                    if (intCheckHoliday != 0)
                    {
                        anAttendance = "Holiday";
                        fnAttendance = "Holiday";
                    }
                }
                catch (Exception Ex)
                {
                    WriteErrorToEventLog("DataProcess", "Proc.Name: Proc_TA_CheckHolidayForService(" + inProcess_Rec_ID.ToString() + "," + inEmployee_Id.ToString() + "," + dateString + "); Error : " + Ex.ToString());
                    return;
                }
                try
                {
                    // Shift details are loaded even on holidays and weekly offs, because the punch
                    // path reads start, end, break and grace times from the same table whatever
                    // the day type.
                    dtableShiftDetails = GettingShiftDetailsUsingShiftId(intShiftID);
                    // Total hours, half boundaries and the 24-hour flag are read only on an
                    // ordinary working day (a real shift, no holiday, no extra weekly off).
                    // Otherwise they keep default DateTime values, whose time of day is zero.
                    if (intShiftID != -1 && intCheckHoliday == 0 && iPerWeekOff == 0)
                    {
                        if (dtableShiftDetails.Rows.Count > 0)
                        {
                            if (dtableShiftDetails.Rows[0]["Shift_TotalWorkingHours"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_TotalWorkingHours"]) != string.Empty)
                            {
                                // The shift's total working hours are held as a DateTime whose
                                // clock time is a duration; a value of 08:30 means 510 expected
                                // minutes. Later steps shrink it for half-day leave, early closing
                                // and permission, and the hours-less and overtime checks compare
                                // worked time with its TimeOfDay.
                                shiftEndingDateTime = Convert.ToDateTime(dtableShiftDetails.Rows[0]["Shift_TotalWorkingHours"]);
                            }

                            if (dtableShiftDetails.Rows[0]["Shift_FirstHalf_EndTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_FirstHalf_EndTime"]) != string.Empty)
                                dtmShFirstHalfEndTm = Convert.ToDateTime(dtableShiftDetails.Rows[0]["Shift_FirstHalf_EndTime"]);

                            if (dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"]) != string.Empty)
                                dtmShSecondHalfBegTm = Convert.ToDateTime(dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"]);

                            // When set, the shift end moves one day later below, and the
                            // closing-time and early-out steps take their next-day branches.
                            if (dtableShiftDetails.Rows[0]["24HrsShift"] != DBNull.Value && dtableShiftDetails.Rows[0]["24HrsShift"].ToString() != string.Empty)
                                blnShiftMidNight = Convert.ToBoolean(dtableShiftDetails.Rows[0]["24HrsShift"]);
                        }
                    }
                    else if (iPerWeekOff == 1 || intShiftID == -1)
                    {
                        anAttendance = "Weekly Off";
                        fnAttendance = "Weekly Off";
                    }
                }
                catch (Exception Ex)
                {
                    WriteErrorToEventLog("DataProcess", "Function : NonFlexibleHoursCalculation(Shift); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.ToString());
                    return;
                }
                // strLeaveDay is a class field. It is cleared for each record; otherwise a leave
                // portion left from the previous employee or date would drive the half-day and
                // full-day rules here.
                strLeaveDay = string.Empty;

                strLeaveCategory = string.Empty;
                strLeaveType = string.Empty;

                DataTable dtableLeaveDetails = new DataTable();
                try
                {
                    // Leave rows for the date. A failure in reading or parsing them, including a
                    // non-numeric LeaveType_id, is logged and ends the call without an update.
                    dtableLeaveDetails = CheckLeaveAppliedorNot(inEmployee_Code_Id, dtmShTotalWorkingHrs);
                    if (dtableLeaveDetails.Rows.Count > 0)
                    {
                        // Each row overwrites strLeaveDay, strLeaveCategory and strLeaveType, so
                        // the last row decides those. The half codes accumulate instead: a
                        // first-half row followed by a second-half row leaves a different code in
                        // each half.
                        for (int int_leave = 0; int_leave < dtableLeaveDetails.Rows.Count; int_leave++)
                        {
                            // CheckLeave turns the row's date range and sessions into the day
                            // portion that later code compares with "Full Day", "First Session"
                            // and "Second Session".
                            strLeaveDay = CheckLeave(dtmShTotalWorkingHrs, Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_FromDate"]), Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_ToDate"]), Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionFrom"]), Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionTo"]));
                            strLeaveCategory = GetLeaveCategory(Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Type"]));
                            // Rows whose category is "Leave" use the leave type name from
                            // GetLeaveType as the code; any other category uses the category text
                            // itself.
                            if (strLeaveCategory != string.Empty && strLeaveCategory == "Leave")
                            {
                                // A null or non-positive LeaveType_id leaves both halves untouched
                                // for this row.
                                if (dtableLeaveDetails.Rows[int_leave]["LeaveType_id"] != DBNull.Value && int.Parse(Convert.ToString(dtableLeaveDetails.Rows[int_leave]["LeaveType_id"])) > 0)
                                {
                                    strLeaveType = GetLeaveType(int.Parse(Convert.ToString(dtableLeaveDetails.Rows[int_leave]["LeaveType_id"])));
                                    // Sessions map to halves. First half to Second half covers
                                    // both; First half to First half sets only fnAttendance;
                                    // Second half to Second half sets only anAttendance. Any other
                                    // pairing, such as Second half to First half, changes neither
                                    // half.
                                    if (Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionTo"]) == "Second half")
                                    {
                                        fnAttendance = anAttendance = strLeaveType;
                                    }
                                    else if (Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionTo"]) == "First half")
                                    {
                                        fnAttendance = strLeaveType;
                                    }
                                    else if (Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionFrom"]) == "Second half" && Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionTo"]) == "Second half")
                                    {
                                        anAttendance = strLeaveType;
                                    }

                                }
                            }
                            else
                            {
                                // Same session mapping as above, with the category text written in
                                // place of a leave type name.
                                if (Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionTo"]) == "Second half")
                                {
                                    fnAttendance = anAttendance = strLeaveCategory;
                                }
                                else if (Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionTo"]) == "First half")
                                {
                                    fnAttendance = strLeaveCategory;
                                }
                                else if (Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionFrom"]) == "Second half" && Convert.ToString(dtableLeaveDetails.Rows[int_leave]["Leave_SessionTo"]) == "Second half")
                                {
                                    anAttendance = strLeaveCategory;
                                }
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    WriteErrorToEventLog("DataProcess", "ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.ToString());
                    return;
                }

                string strInTime = string.Empty;
                string strOutTime = string.Empty;
                /* total early varable*/
                string strEarlyIn = "00:00";
                string strEarlyOut = "00:00";

                /* total late varable*/
                string strLateIn = "00:00";
                string strLateOut = "00:00";
                double dblLateInMins = 0;

                double dblLateExitMins = 0;
                double dblEarlyEntryMins = 0;
                // Day count written to TotalDays: 1 by default, 0.5 after a half-day leave.
                double dblTotalDaysResult = 1;

                /* OT varable*/
                double HourlyAddGap = 0;
                // Despite its name this carries early-out minutes: it is filled from the early-out
                // span and written to EarlyOutMins.
                double dblTimeOTApplicable = 0;
                // Extra minutes written to ExtraMins, taken from worked time beyond the expected
                // hours or from the normal overtime result.
                double dblExtraMins = 0;

                string strInDate = String.Empty;
                string strOutDate = String.Empty;
                string resultInDate = string.Empty;
                string resultInPunch = string.Empty;
                string resultOutDate = string.Empty;
                string resultOutPunch = string.Empty;
                string strShiftFirstTm = string.Empty;
                string strShiftSecndTm = string.Empty;
                string strIsHoliday = "N";

                DateTime dtFirstInDate = new DateTime();
                DateTime dtLastOutDate = new DateTime();
                try
                {
                    // GetFirstIn returns the first punch as text, or an empty string when there is
                    // none. Its punch type is read separately and written to Inpunch.
                    resultInDate = GetFirstIn(inEmployee_Code_Id, dateString);
                    resultInPunch = GetFirstInPunchType(inEmployee_Code_Id, dateString);

                    if (resultInDate != string.Empty)
                    {
                        // The full timestamp stays in dtFirstInDate for span arithmetic, while the
                        // short time and date strings are what InTime and Indate receive.
                        dtFirstInDate = System.DateTime.Parse(resultInDate);
                        strInTime = dtFirstInDate.ToShortTimeString();
                        strInDate = dtFirstInDate.ToShortDateString();
                        blnIsFirstIn = true;
                    }
                }
                catch (Exception Ex)
                {
                    WriteErrorToEventLog("DataProcess", "Function : NonFlexibleHoursCalculation(GetFirstIn); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.ToString());
                    return;
                }
                try
                {
                    // Unlike the first-in lookup, the last-out lookup also takes the shift id. An
                    // empty result again means no punch.
                    resultOutDate = GetLastOut(inEmployee_Code_Id, dateString, intShiftID);
                    resultOutPunch = GetLastOutPunchType(inEmployee_Code_Id, dateString);
                    if (resultOutDate != string.Empty)
                    {
                        dtLastOutDate = System.DateTime.Parse(resultOutDate);
                        strOutTime = dtLastOutDate.ToShortTimeString();
                        strOutDate = dtLastOutDate.ToShortDateString();
                        blnIsLastOut = true;
                    }
                }
                catch (Exception Ex)
                {
                    WriteErrorToEventLog("DataProcess", "Function : NonFlexibleHoursCalculation(GetLastOut); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.ToString());
                    return;
                }
                // At least one punch leads to the computation below. With none, the else branch at
                // the end has UpdateAttendance_PunchesNotAvailed write the row from the day type,
                // leave and shift data gathered so far.
                if (resultInDate != string.Empty || resultOutDate != string.Empty)
                {

                    TimeSpan tsStartTime = new TimeSpan();
                    DateTime dtTemp = new DateTime();
                    if (strInTime != string.Empty)
                    {
                        // tsStartTime keeps only the clock time of the first in; it is passed to
                        // CalculateLateEntry in the single-punch path.
                        dtTemp = DateTime.Parse(strInTime);
                        tsStartTime = dtTemp.TimeOfDay;
                    }

                    String strShiftStartingTime = string.Empty;
                    String strShiftEndingTime = string.Empty;
                    // These defaults remain when the matching shift column is null or empty, so a
                    // missing grace or break window contributes nothing.
                    String strGraceIntime = "00:00";
                    String strGraceOutTime = "00:00";
                    String strMinTimeOT = "00:00";
                    String strMaxTimeOT = "00:00";
                    String strBreakStrtTm = "00:00";
                    String strBreakEndTm = "00:00";
                    String strBreakStrtTm2 = "00:00";
                    String strBreakEndTm2 = "00:00";
                    String strBreakStrtTm3 = "00:00";
                    String strBreakEndTm3 = "00:00";

                    // Working-day overtime value from the shift; the normal overtime steps run
                    // only when it is nonzero.
                    double dblWorkingOverTime = 0;
                    double TotUnAuthBrkHrs = 0;

                    // ShiftTypeBool defaults to true and chooses between break windows from the
                    // shift and break minutes from a stored procedure; IsStraighShiftBool switches
                    // the day to straight-shift rules.
                    bool ShiftTypeBool = true;
                    bool IsStraighShiftBool = false;


                    // Each shift column is read only when non-null and non-empty; with no row at
                    // all, every default above stays in place.
                    if (dtableShiftDetails.Rows.Count > 0)
                    {
                        if (dtableShiftDetails.Rows[0]["Shift_StartTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_StartTime"]) != string.Empty)
                        {
                            strShiftStartingTime = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_StartTime"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_EndTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_EndTime"]) != string.Empty)
                        {
                            strShiftEndingTime = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_EndTime"]);
                        }

                        if (dtableShiftDetails.Rows[0]["Shift_BreakStartTime1"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakStartTime1"]) != string.Empty)
                        {
                            strBreakStrtTm = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakStartTime1"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_BreakEndTime1"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakEndTime1"]) != string.Empty)
                        {
                            strBreakEndTm = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakEndTime1"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_BreakStartTime2"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakStartTime2"]) != string.Empty)
                        {
                            strBreakStrtTm2 = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakStartTime2"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_BreakEndTime2"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakEndTime2"]) != string.Empty)
                        {
                            strBreakEndTm2 = dtableShiftDetails.Rows[0]["Shift_BreakEndTime2"].ToString();
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_BreakStartTime3"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakStartTime3"]) != string.Empty)
                        {
                            strBreakStrtTm3 = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakStartTime3"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_BreakEndTime3"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakEndTime3"]) != string.Empty)
                        {
                            strBreakEndTm3 = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_BreakEndTime3"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_GraceInTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_GraceInTime"]) != string.Empty)
                        {
                            strGraceIntime = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_GraceInTime"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_GraceOutTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_GraceOutTime"]) != string.Empty)
                        {
                            strGraceOutTime = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_GraceOutTime"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_WorkingDay_OverTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_WorkingDay_OverTime"]) != string.Empty)
                        {
                            dblWorkingOverTime = Convert.ToDouble(dtableShiftDetails.Rows[0]["Shift_WorkingDay_OverTime"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_MinTimeOT"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_MinTimeOT"]) != string.Empty)
                        {
                            strMinTimeOT = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_MinTimeOT"]);
                        }
                        if (dtableShiftDetails.Rows[0]["shift_FirstHalf_EndTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["shift_FirstHalf_EndTime"]) != string.Empty)
                        {
                            strShiftFirstTm = Convert.ToString(dtableShiftDetails.Rows[0]["shift_FirstHalf_EndTime"]);
                        }
                        if (dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"]) != string.Empty)
                        {
                            strShiftSecndTm = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"]);
                        }

                        if (dtableShiftDetails.Rows[0]["Shift_MaxTimeOT"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["Shift_MaxTimeOT"]) != string.Empty)
                        {
                            strMaxTimeOT = Convert.ToString(dtableShiftDetails.Rows[0]["Shift_MaxTimeOT"]);
                        }
                        if (dtableShiftDetails.Rows[0]["ShiftType"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["ShiftType"]) != string.Empty)
                        {

                            ShiftTypeBool = Convert.ToBoolean(dtableShiftDetails.Rows[0]["ShiftType"]);
                        }
                        if (dtableShiftDetails.Rows[0]["isStraightShift"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["isStraightShift"]) != string.Empty)
                        {

                            IsStraighShiftBool = Convert.ToBoolean(dtableShiftDetails.Rows[0]["isStraightShift"]);
                        }
                        if (dtableShiftDetails.Rows[0]["BreakMins"] != DBNull.Value && Convert.ToString(dtableShiftDetails.Rows[0]["BreakMins"]) != string.Empty)
                        {

                            TotUnAuthBrkHrs = Convert.ToDouble(dtableShiftDetails.Rows[0]["BreakMins"]);
                        }
                    }
                    // When the first package ID is 128 or 153 the working-day overtime value is
                    // forced to 1. Being nonzero, it enables the normal overtime steps even if the
                    // shift sets none.
                    if (strPackageID != null && strPackageID.Length > 0)
                    {
                        if (strPackageID[0] == "128" || strPackageID[0] == "153")
                        {
                            dblWorkingOverTime = 1;
                        }
                    }
                    // Re-asserts Holiday over a Weekly Off label set earlier and sets
                    // strIsHoliday, which most later steps test.
                    if (intCheckHoliday != 0)
                    {
                        strIsHoliday = "Y";
                        anAttendance = "Holiday";
                        fnAttendance = "Holiday";
                    }

                    // Both punches take the full computation. A single punch takes the lighter
                    // else branch, which stores times and halves but writes zero hours.
                    if (strInTime != string.Empty && strOutTime != string.Empty)
                    {
                        /* Checing for shifts having end time as 12AM*/
                        bool Shift12amBool, Shift12pmBool;
                        Shift12amBool = false;
                        Shift12pmBool = false;
                        DateTime dtmShStartDateTime, dtmShEndDateTime, dtmMorningShiftFirstHalfDateTime;
                        dtmShStartDateTime = new DateTime();
                        dtmShEndDateTime = new DateTime();
                        dtmMorningShiftFirstHalfDateTime = new DateTime();
                        TimeSpan subTractionTime = new TimeSpan();
                        DateTime dtMorngShift = new DateTime();
                        // Shift start and end are placed on the processing date; the end may move
                        // to the next day below.
                        dtmShStartDateTime = System.DateTime.Parse(dateString + " " + strShiftStartingTime);
                        dtmShEndDateTime = System.DateTime.Parse(dateString + " " + strShiftEndingTime);
                        dtmMorningShiftFirstHalfDateTime = System.DateTime.Parse(dateString + " " + strShiftFirstTm);
                        // The "hh:mm:ss tt" format puts the AM/PM designator at index 9, as in
                        // "10:00:00 PM" and "06:00:00 AM". A PM start with an AM end marks a shift
                        // crossing midnight, so its end becomes 06:00 on the next day.
                        string ShiftStTmAM = dtmShStartDateTime.ToString("hh:mm:ss tt");
                        string ShiftEdTmAM = dtmShEndDateTime.ToString("hh:mm:ss tt");
                        if (ShiftStTmAM.Substring(9, 2) == "PM" && ShiftEdTmAM.Substring(9, 2) == "AM")
                        {
                            Shift12amBool = true;
                            dtmShEndDateTime = dtmShEndDateTime.AddDays(1);
                        }
                        // A 24-hour shift adds a day to the end. If the PM-to-AM test above also
                        // matched, the end lands two days after the processing date.
                        if (blnShiftMidNight)
                        {
                            dtmShEndDateTime = dtmShEndDateTime.AddDays(1);
                        }
                        // Here the first-half end is the raw shift column, so only its last two
                        // characters are tested. A PM start with an AM first-half end moves that
                        // boundary to the next day for the in-time window check.
                        if (ShiftStTmAM.Substring(ShiftStTmAM.Length - 2, 2) == "PM" && strShiftFirstTm.Substring(strShiftFirstTm.Length - 2, 2) == "AM")
                        {
                            Shift12pmBool = true;
                            dtmMorningShiftFirstHalfDateTime = dtmMorningShiftFirstHalfDateTime.AddDays(1);
                        }

                        //for shifts like TY-B 5 to 5 straight shift condition
                        if (IsStraighShiftBool)
                        {
                            // For straight shifts both halves are decided together from the worked
                            // span, and a holiday keeps its Holiday label.
                            if (strIsHoliday != "Y")
                            {
                                TimeSpan tsMinPresentTime = TimeSpan.Parse(strMinPresentTime);
                                if (resultInDate != "" && resultOutDate != string.Empty)
                                {
                                    dtTemp = System.DateTime.Parse(resultOutDate);
                                    subTractionTime = dtTemp.Subtract(System.DateTime.Parse(resultInDate));
                                    // With strMinPresentTime at "00:00", any last out not earlier
                                    // than the first in gives Present for both halves; a negative
                                    // span gives Absent.
                                    fnAttendance = anAttendance = subTractionTime.TotalMinutes >= tsMinPresentTime.TotalMinutes ? "Present" : "Absent";
                                }
                            }

                        }
                        else
                        {
                            // A full-day leave keeps the leave codes set by the loop; otherwise
                            // each half is judged from the punches.
                            if (strLeaveDay != "Full Day")
                            {
                                if (strShiftFirstTm != "")
                                {
                                    // Parsing the short time string again puts the in time on
                                    // today's date, like the parsed first-half end, so the
                                    // subtraction compares clock times only. For example, an in
                                    // time of 09:10 against a first-half end of 13:00 gives -230
                                    // minutes, Present.
                                    dtTemp = System.DateTime.Parse(resultInDate);
                                    dtTemp = System.DateTime.Parse(dtTemp.ToShortTimeString());
                                    dtMorngShift = System.DateTime.Parse(strShiftFirstTm);
                                    subTractionTime = dtTemp.Subtract(System.DateTime.Parse(dtMorngShift.ToShortTimeString()));
                                    if (Shift12amBool)
                                    {
                                        // Overnight shift with a PM in time and an AM first-half
                                        // end. The AddDays is lost again through
                                        // ToShortTimeString, so the difference is clock time:
                                        // 22:00 minus 02:00 is +1200 minutes, and a positive value
                                        // means Present here.
                                        if (resultInDate.Substring(resultInDate.Length - 2, 2) == "PM" && strShiftFirstTm.Substring(strShiftFirstTm.Length - 2, 2) == "AM")
                                        {
                                            dtTemp = System.DateTime.Parse(resultInDate);
                                            dtTemp = System.DateTime.Parse(dtTemp.ToShortTimeString());
                                            dtMorngShift = System.DateTime.Parse(strShiftFirstTm);
                                            dtMorngShift = dtMorngShift.AddDays(1);
                                            subTractionTime = dtTemp.Subtract(System.DateTime.Parse(dtMorngShift.ToShortTimeString()));
                                            fnAttendance = subTractionTime.TotalMinutes > 0 ? "Present" : "Absent";
                                        }
                                        else if (Shift12pmBool)
                                        {
                                            // When the first-half end was moved to the next day,
                                            // the first half is Present only if the in time lies
                                            // between the shift start and that next-day boundary.
                                            fnAttendance = System.DateTime.Parse(resultInDate) >= dtmShStartDateTime && System.DateTime.Parse(resultInDate) <= dtmMorningShiftFirstHalfDateTime ? "Present" : "Absent";
                                        }
                                        else
                                        {
                                            // Otherwise, a first in before the first-half end
                                            // clock time counts as Present.
                                            fnAttendance = subTractionTime.TotalMinutes < 0 ? "Present" : "Absent";
                                        }

                                    }

                                    else
                                    {
                                        fnAttendance = subTractionTime.TotalMinutes < 0 ? "Present" : "Absent";
                                    }
                                }
                                // The second half is Present when the last out is after the
                                // second-half start; a start of 14:00 and an out of 18:05 give
                                // +245 minutes.
                                if (strShiftSecndTm != string.Empty)
                                {
                                    if (Shift12amBool)
                                    {
                                        // In an overnight shift an AM second-half start belongs to
                                        // the following day, so it is dated one day after the
                                        // processing date before the subtraction.
                                        if (strShiftSecndTm.Substring(strShiftSecndTm.Length - 2, 2) == "AM")
                                        {
                                            dtTemp = System.Convert.ToDateTime(resultOutDate);
                                            subTractionTime = dtTemp.Subtract(System.Convert.ToDateTime(dtmShTotalWorkingHrs.AddDays(1).ToString("yyyy-MM-dd") + " " + strShiftSecndTm));
                                        }
                                        else
                                        {
                                            dtTemp = System.Convert.ToDateTime(resultOutDate);
                                            subTractionTime = dtTemp.Subtract(System.Convert.ToDateTime(dtmShTotalWorkingHrs.ToString("yyyy-MM-dd") + " " + strShiftSecndTm));
                                        }
                                        anAttendance = subTractionTime.TotalMinutes > 0 ? "Present" : "Absent";
                                    }
                                    else
                                    {
                                        dtTemp = System.Convert.ToDateTime(resultOutDate);
                                        subTractionTime = dtTemp.Subtract(System.Convert.ToDateTime(dtmShTotalWorkingHrs.ToString("yyyy-MM-dd") + " " + strShiftSecndTm));
                                        anAttendance = subTractionTime.TotalMinutes > 0 ? "Present" : "Absent";
                                    }
                                }
                            }
                        }
                        // Day-type overtime values from the caller; the holiday value may be
                        // swapped for the weekly-off one below.
                        double dblShiftWeekOffOver = inShftWeekOffOverTime;
                        double dblShiftHolyOver = inShftHolyOverTime;

                        string strtWorkedHrs = string.Empty;
                        // Holds worked time in minutes, not hours. It starts as the span between
                        // punches, is reduced by permission, breaks and lunch, and is clamped at
                        // zero.
                        double dblTotalPresentHours = 0;
                        string strHoursLess = "00:00";
                        string strOTTime = "00:00";
                        string strTotHoursWorkOT = "00:00";
                        string strNormOT = "00:00";
                        string strWeekOffOt = "00:00";
                        string strHoliOt = "00:00";
                        double dblHoliOTMins = 0;
                        double dblWeekOffOTmins = 0;
                        double dblNormOT = 0;
                        double dblLunchHrs = 0;

                        TimeSpan tsShiftAfterTime = new TimeSpan();
                        TimeSpan tsNoOTHours = new TimeSpan();
                        TimeSpan tsNoOTBeforeHours = new TimeSpan();
                        TimeSpan tsWkHrMaxOT = new TimeSpan();
                        TimeSpan tsWkHrMinOT = new TimeSpan();
                        string strOTApplicable = "N";
                        double dblOTApplicable = 0;
                        TimeSpan tsTempOutHours = new TimeSpan();

                        // Permission rows go into the class field dtPermissionEndtime, and only
                        // the first row is used. Later steps (start adjustment, expected hours,
                        // permission columns) read the same field and the two permission times
                        // parsed here.
                        dtPermissionEndtime = CheckPermissionAppliedorNot(inEmployee_Code_Id, dtmShTotalWorkingHrs);
                        if (dtPermissionEndtime.Rows.Count > 0)
                        {

                            dtmPermissionFromDateTime = System.DateTime.Parse(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));
                            dtmPermissionToDateTime = System.DateTime.Parse(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                            // Permission covering the shift end: time after the permission start
                            // is not counted. With an in time of 09:00, a permission from 17:00 to
                            // 18:00 and an out time of 18:00, worked time is 480 minutes instead
                            // of 540.
                            if (dtmShEndDateTime >= dtmPermissionFromDateTime && dtmShEndDateTime <= dtmPermissionToDateTime)
                            {

                                if (dtLastOutDate > dtmPermissionFromDateTime)
                                {
                                    dtTemp = System.DateTime.Parse(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));
                                    tsTempOutHours = dtTemp.Subtract(dtFirstInDate);
                                    dblTotalPresentHours = tsTempOutHours.TotalMinutes;
                                }
                                else if (dtLastOutDate >= dtFirstInDate)
                                {
                                    tsTempOutHours = dtLastOutDate.Subtract(dtFirstInDate);
                                    dblTotalPresentHours = tsTempOutHours.TotalMinutes;
                                }
                            }
                            else if (dtFirstInDate >= dtmPermissionFromDateTime && dtFirstInDate <= dtmPermissionToDateTime)
                            {
                                // Permission covering the first in: the start moves to the
                                // permission end. Because dtFirstInDate itself is reassigned, the
                                // late-in check, before-shift overtime and GetOvertimeDetails
                                // calls below all use the moved start.
                                dtFirstInDate = System.DateTime.Parse(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                tsTempOutHours = dtLastOutDate.Subtract(dtFirstInDate);
                                dblTotalPresentHours = tsTempOutHours.TotalMinutes;

                            }
                            // Permission falls within Present hours
                            else if ((dtmPermissionFromDateTime >= dtFirstInDate && (dtmPermissionToDateTime <= dtLastOutDate)))
                            {
                                // Permission wholly inside the punches: its length from
                                // No_Of_Hours is subtracted. 09:00 to 18:00 is 540 minutes, and a
                                // value of "01:30" leaves 450.
                                tsTempOutHours = dtLastOutDate.Subtract(dtFirstInDate);
                                System.TimeSpan TempOutHorusWithPermissionHours = tsTempOutHours;
                                dtTemp = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"]));
                                tsTempOutHours = TempOutHorusWithPermissionHours - dtTemp.TimeOfDay;
                                dblTotalPresentHours = tsTempOutHours.TotalMinutes;
                            }
                            else if (dtLastOutDate >= dtFirstInDate)
                            {
                                // No overlap with the permission window: the plain span between
                                // punches.
                                tsTempOutHours = dtLastOutDate.Subtract(dtFirstInDate);
                                dblTotalPresentHours = tsTempOutHours.TotalMinutes;
                            }
                        }
                        else if (dtLastOutDate >= dtFirstInDate)
                        {
                            // Without permission the span is used as is; a last out before the
                            // first in leaves zero.
                            tsTempOutHours = dtLastOutDate.Subtract(dtFirstInDate);
                            dblTotalPresentHours = tsTempOutHours.TotalMinutes;
                        }


                        /* calculate unauthorized brk hrs start */
                        double dblPollBreakHours = 0;
                        // Straight shifts skip break deduction here; they lose their fixed
                        // BreakMins in the lunch step instead.
                        if (!IsStraighShiftBool)
                        {
                            if (ShiftTypeBool)
                            {
                                if (strIsHoliday != "Y")
                                {
                                    // Shift-defined breaks: the first and third windows are
                                    // passed, the second as empty strings, and Shift12amBool lets
                                    // the helper place windows after midnight. Holidays skip this
                                    // deduction.
                                    dblPollBreakHours = CalculateTotalBreakHours(dateString, Shift12amBool, strBreakStrtTm, strBreakEndTm, "", "", strBreakStrtTm3, strBreakEndTm3);
                                    if (dblPollBreakHours > 0)
                                    {
                                        // A deduction larger than the worked minutes is ignored
                                        // rather than driving the total negative.
                                        if ((dblTotalPresentHours - dblPollBreakHours) >= 0)
                                        {
                                            dblTotalPresentHours = dblTotalPresentHours - dblPollBreakHours;
                                        }
                                    }
                                }
                            }

                            else
                            {
                                // Shifts whose ShiftType is false take break minutes from
                                // Proc_Ta_TotalBreakHours for the employee and date, with the same
                                // non-negative guard.
                                OleDbParameter prmClk_ID = new OleDbParameter("@clk_empid", inEmployee_Code_Id);
                                OleDbParameter prmClk_Date = new OleDbParameter("@clk_date", dateString);
                                OleDbParameter[] prmarraySP = { prmClk_ID, prmClk_Date };
                                dblPollBreakHours = objDatafunction.SP_ExecuteWithReturn(prmarraySP, "Proc_Ta_TotalBreakHours");
                                if (dblPollBreakHours > 0)
                                {
                                    if ((dblTotalPresentHours - dblPollBreakHours) >= 0)
                                    {
                                        dblTotalPresentHours = dblTotalPresentHours - dblPollBreakHours;
                                    }
                                }
                            }
                        }

                        /*calculation of lunch excess break*/
                        if (anAttendance != "Absent" && fnAttendance != "Absent" || (anAttendance == "Weekly Off" && fnAttendance == "Weekly Off") || (anAttendance == "Holiday" && fnAttendance == "Holiday"))
                        {
                            // Because && binds tighter than ||, this holds whenever neither half
                            // is Absent; the Weekly Off and Holiday pairs already satisfy that
                            // test. Lunch is deducted only for days that count as attended.
                            int iPerWeekOffFlag = 0;
                            if (!IsStraighShiftBool)
                            {
                                // The extra weekly off is looked up again and passed with the
                                // shift, level and date, so that Proc_Ta_ToGetLunchHours returns
                                // the lunch minutes to deduct.
                                iPerWeekOffFlag = CheckAdditionalWeekOff(dtmShTotalWorkingHrs, inEmployee_Code_Id);
                                OleDbParameter prmEmpId = new OleDbParameter("@EmployeeCodeId", inEmployee_Code_Id);
                                OleDbParameter prmClockDate = new OleDbParameter("@Clockdate", dateString);
                                OleDbParameter prmShiftId = new OleDbParameter("@ShiftId", intShiftID);
                                OleDbParameter prmLevelId = new OleDbParameter("@levelid", levelId);
                                OleDbParameter prmAddWeekOff = new OleDbParameter("@addWeekOff", iPerWeekOffFlag);
                                OleDbParameter[] prmarraySP = { prmEmpId, prmClockDate, prmShiftId, prmLevelId, prmAddWeekOff };
                                dblLunchHrs = objDatafunction.SP_ExecuteWithReturn(prmarraySP, "Proc_Ta_ToGetLunchHours");
                                if (dblLunchHrs > 0)
                                {
                                    if ((dblTotalPresentHours - dblLunchHrs) >= 0)
                                    {
                                        dblTotalPresentHours = dblTotalPresentHours - dblLunchHrs;
                                    }
                                }
                            }
                            else
                            {
                                if (anAttendance != "Holiday" && fnAttendance != "Holiday")
                                {
                                    // Straight shifts subtract the shift's fixed BreakMins unless
                                    // a half is Holiday. This subtraction has no guard, so the
                                    // clamp below catches a negative result.
                                    dblTotalPresentHours = dblTotalPresentHours - TotUnAuthBrkHrs;
                                }
                            }

                        }

                        // Clamp, so that hours worked, hours less and the overtime candidates all
                        // start from a non-negative total.
                        if (dblTotalPresentHours < 0)
                        {
                            dblTotalPresentHours = 0;
                        }

                        /* calculation of OT hours*/
                        if (intCheckHoliday != 0)
                        {
                            // Holiday overtime depends only on the total worked minutes, passed
                            // with the holiday value and mode "WH"; the result is read back from
                            // strNormalOT and NormalOTmins into the holiday fields.
                            anAttendance = "Holiday";
                            fnAttendance = "Holiday";
                            strIsHoliday = "Y";

                            if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                // With no shift and a holiday that falls on a weekly off, the
                                // weekly-off overtime value is used instead of the holiday one.
                                if ((intShiftID == -1) && inHolidayOnWeeklyOff == "WeeklyOff")
                                {
                                    dblShiftHolyOver = dblShiftWeekOffOver;
                                }
                                GetOvertimeDetails(dtFirstInDate, dtLastOutDate, gintCompanyId, dblTotalPresentHours, dblShiftHolyOver, inIsOTRoundOff, inShiftSettingsId, "WH", intShiftID, dtmShTotalWorkingHrs);
                                strHoliOt = strNormalOT;
                                dblHoliOTMins = NormalOTmins;
                            }
                            else
                            {
                                strHoliOt = "00:00";
                                dblHoliOTMins = 0;
                            }
                        }
                        else if (intShiftID == -1 || iPerWeekOff == 1)
                        {

                            // Weekly off (no shift or an extra weekly off): overtime is computed
                            // the same way from total worked minutes with the weekly-off value.
                            if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                GetOvertimeDetails(dtFirstInDate, dtLastOutDate, gintCompanyId, dblTotalPresentHours, dblShiftWeekOffOver, inIsOTRoundOff, inShiftSettingsId, "WH", intShiftID, dtmShTotalWorkingHrs);
                                strWeekOffOt = strNormalOT;
                                dblWeekOffOTmins = NormalOTmins;
                            }
                            else
                            {
                                strWeekOffOt = "00:00";
                                dblWeekOffOTmins = 0;
                            }

                            // Forcing the shift id to -1 makes every later step treat the day as
                            // off: no hours-less or early/late flags, and NULL shift times and
                            // work hours in the UPDATE.
                            intShiftID = -1;
                            attendance = "Weekly Off";
                            anAttendance = "Weekly Off";
                            fnAttendance = "Weekly Off";

                        }
                        /* If shift id>0 date shall be manager may prescribed a shift*/
                        else if (intShiftID > 0)
                        {
                            // Ordinary working day. shiftstartTime becomes the effective start:
                            // the second-half start after a first-session leave, a
                            // permission-related time, or else the shift start.
                            shiftstartTime = string.Empty;
                            if (dtableLeaveDetails.Rows.Count > 0)
                            {
                                // First-session leave: the first half gets the leave code, the day
                                // counts 0.5, and lateness is measured from the second-half start.
                                if (strLeaveDay == "First Session")
                                {
                                    dblTotalDaysResult = 0.5;
                                    strLeaveCode = strLeaveCategory == "Leave" ? strLeaveType : strLeaveCategory;
                                    fnAttendance = strLeaveCode;
                                    shiftstartTime = dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"].ToString();
                                }
                                else if (strLeaveDay == "Second Session")
                                {
                                    // Second-session leave: the second half gets the code, and the
                                    // first-half end becomes the effective end used for early-out
                                    // and late-exit.
                                    dblTotalDaysResult = 0.5;
                                    strLeaveCode = strLeaveCategory == "Leave" ? strLeaveType : strLeaveCategory;
                                    anAttendance = strLeaveCode;
                                    strShiftFirstHalfEndTime = dtableShiftDetails.Rows[0]["Shift_FirstHalf_EndTime"].ToString();

                                }
                            }
                            // Permission adjusts the effective start only when no first-session
                            // leave has set it. The permission end is matched as a short time
                            // string, first against the first-half end and then against the second
                            // break start.
                            if ((shiftstartTime == string.Empty) && dtPermissionEndtime.Rows.Count > 0)
                            {
                                dtTemp = System.DateTime.Parse(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                string strPermissionToTime = dtTemp.ToShortTimeString();
                                dtTemp = System.DateTime.Parse(System.Convert.ToString(dtableShiftDetails.Rows[0]["Shift_FirstHalf_EndTime"]));
                                if (strPermissionToTime == dtTemp.ToShortTimeString())
                                {
                                    shiftstartTime = System.Convert.ToString(dtableShiftDetails.Rows[0]["Shift_SecondHalf_StartTime"]);
                                }
                                else
                                {
                                    // A missing second break start keeps its "00:00" default,
                                    // which parses to midnight and matches only a permission
                                    // ending at midnight.
                                    dtTemp = System.DateTime.Parse(strBreakStrtTm2);
                                    if (strPermissionToTime == dtTemp.ToShortTimeString())
                                    {
                                        shiftstartTime = strBreakEndTm2;
                                    }
                                    else if (dtmShStartDateTime >= dtmPermissionFromDateTime && dtmShStartDateTime <= dtmPermissionToDateTime)
                                    {
                                        // Otherwise, a permission window covering the shift start
                                        // moves the effective start to the raw Permission_ToTime
                                        // text.
                                        shiftstartTime = System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]);
                                    }
                                }
                            }

                            if (shiftstartTime == string.Empty)
                            {
                                shiftstartTime = strShiftStartingTime;
                            }


                            // lateInPermission is the clock time of the effective start; graceTm
                            // adds the grace-in allowance, so 09:00 plus 00:10 gives a late
                            // threshold of 09:10.
                            dtTemp = System.DateTime.Parse(shiftstartTime);
                            TimeSpan lateInPermission = dtTemp.TimeOfDay;

                            TimeSpan graceTm = new TimeSpan();
                            DateTime dtLate = new DateTime();
                            DateTime dtShfstrtTm = new DateTime();
                            TimeSpan tsLateHrs = new TimeSpan();

                            dtTemp = System.DateTime.Parse(strGraceIntime);
                            graceTm = lateInPermission.Add(dtTemp.TimeOfDay);

                            // dtShfstrtTm is the effective start on the processing date. Late
                            // minutes are measured from it, not from the grace threshold.
                            dtShfstrtTm = System.DateTime.Parse(dateString + " " + Convert.ToString(lateInPermission));
                            if (strPackageID != null)
                            {
                                if (strPackageID.Length > 0)
                                {
                                    // When the first package ID is 155, a first-session leave sets
                                    // the threshold to midnight of the date; other cases parse the
                                    // threshold text on the date without the day-part handling of
                                    // the branches below.
                                    if (Convert.ToString(strPackageID[0]) == "155")
                                    {
                                        if (strLeaveDay == "First Session")
                                        {
                                            dtLate = System.DateTime.Parse(dateString + " 00:00");
                                        }
                                        else
                                        {
                                            dtLate = System.DateTime.Parse(dateString + " " + Convert.ToString(graceTm));
                                        }
                                    }
                                    else if (graceTm.Days > 0)
                                    {
                                        // A threshold past midnight gives graceTm a day part:
                                        // 23:50 plus 00:20 is 1.00:10:00. Instead of appending
                                        // that text to the date, the threshold is built as the
                                        // next day plus its hours and minutes, giving 00:10.
                                        dtTemp = System.DateTime.Parse(dateString);
                                        dtTemp = dtTemp.AddDays(1);
                                        dtTemp = dtTemp.AddHours(graceTm.Hours);
                                        dtLate = dtTemp.AddMinutes(graceTm.Minutes);
                                    }
                                    else
                                    {
                                        dtLate = System.DateTime.Parse(dateString + " " + Convert.ToString(graceTm));
                                    }
                                }
                                else if (graceTm.Days > 0)
                                {
                                    dtTemp = System.DateTime.Parse(dateString);
                                    dtTemp = dtTemp.AddDays(1);
                                    dtTemp = dtTemp.AddHours(graceTm.Hours);
                                    dtLate = dtTemp.AddMinutes(graceTm.Minutes);
                                }
                                else
                                {
                                    dtLate = System.DateTime.Parse(dateString + " " + Convert.ToString(graceTm));
                                }
                            }
                            else if (graceTm.Days > 0)
                            {
                                dtTemp = System.DateTime.Parse(dateString);
                                dtTemp = dtTemp.AddDays(1);
                                dtTemp = dtTemp.AddHours(graceTm.Hours);
                                dtLate = dtTemp.AddMinutes(graceTm.Minutes);
                            }
                            else
                            {
                                dtLate = System.DateTime.Parse(dateString + " " + Convert.ToString(graceTm));
                            }

                            // In an overnight shift, an AM threshold (judged from the DateTime's
                            // default text) belongs to the following day, so the threshold and the
                            // start both move forward by one day.
                            if (System.Convert.ToString(dtLate).Contains("AM"))
                            {
                                if (Shift12amBool)
                                {
                                    dtLate = dtLate.AddDays(1);
                                    dtShfstrtTm = dtShfstrtTm.AddDays(1);
                                }
                            }

                            // Late-in counts only on a non-holiday without full-day leave, and
                            // only once the first in passes the threshold. With a 09:00 start, 10
                            // minutes' grace and an in time of 09:25, late-in is 25 minutes,
                            // because the grace is not subtracted.
                            if (strIsHoliday != "Y" && strLeaveDay != "Full Day")
                            {
                                if (dtFirstInDate > dtLate)
                                {
                                    tsLateHrs = dtFirstInDate.Subtract(dtShfstrtTm);
                                    dblLateInMins = double.Parse(System.Convert.ToString(tsLateHrs.TotalMinutes));

                                    strLateIn = GetTotalHours(tsLateHrs);
                                }
                            }
                            else
                            {
                                strLateIn = "00:00";
                                dblLateInMins = 0;
                            }

                            // Temporary weekday rules for the employee's level may give the day an
                            // earlier ClosingTime; the query's date filter depends on the shift
                            // type.
                            DataTable dtModifytime = new DataTable();
                            string strClosingTime = string.Empty, strIndateTmSplit = string.Empty;
                            try
                            {
                                string strTempWeek = string.Empty;
                                if (Shift12amBool)
                                {
                                    // Overnight shift: rules starting between the shift's start
                                    // and end dates that also cover the start date.
                                    strTempWeek = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                    strTempWeek = strTempWeek + " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate between '" + dtmShStartDateTime.ToString("yyyy-MM-dd") + "' and '" + dtmShEndDateTime.ToString("yyyy-MM-dd") + "')";
                                    strTempWeek = strTempWeek + " AND T.IsDeleted = 0 AND TL.LevelId=N'" + EscapeSqlLiteral(levelId) + "' AND '" + dtmShStartDateTime.ToString("yyyy-MM-dd") + "' Between  T.TempWeekday_FromDate And T.TempWeekday_ToDate ";
                                }
                                else if (blnShiftMidNight)
                                {
                                    // 24-hour shift: rules starting exactly on the shift start
                                    // date.
                                    strTempWeek = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                    strTempWeek = strTempWeek + " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate = '" + dtmShStartDateTime.ToString("yyyy-MM-dd") + "')";
                                    strTempWeek = strTempWeek + " AND T.IsDeleted = 0 AND TL.LevelId=N'" + EscapeSqlLiteral(levelId) + "'";
                                }
                                else
                                {
                                    // Day shift: rules whose date range covers the shift start
                                    // date. The level id passes through EscapeSqlLiteral before it
                                    // is placed inside the N'...' literal.
                                    strTempWeek = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate <= '" + dtmShStartDateTime.ToString("yyyy-MM-dd") + "' and T.TempWeekday_ToDate >= '" + dtmShStartDateTime.ToString("yyyy-MM-dd") + "') AND T.IsDeleted = 0 AND TL.LevelId=N'" + EscapeSqlLiteral(levelId) + "' ";
                                }

                                dtModifytime = objDatafunction.ExeQuery(strTempWeek, "TA_Tbl_TemWeekday");
                                if (dtModifytime.Rows.Count > 0)
                                {
                                    for (int ik = 0; ik < dtModifytime.Rows.Count; ik++)
                                    {
                                        // ShiftId holds a comma-separated list of shift ids. A
                                        // rule applies only if it lists the current id exactly and
                                        // has a non-empty ClosingTime, so "3,7,12" applies to
                                        // shift 7 but not to shift 1.
                                        string[] split = Convert.ToString(dtModifytime.Rows[ik]["ShiftId"]).Split(',');
                                        bool blnShift = false;
                                        for (int ij = 0; ij < split.Length; ij++)
                                        {
                                            if (dtModifytime.Rows[ik]["ClosingTime"] != DBNull.Value && dtModifytime.Rows[ik]["ClosingTime"].ToString() != string.Empty && split[ij] == Convert.ToString(intShiftID))
                                            {
                                                blnShift = true;
                                                break;
                                            }
                                        }
                                        if (blnShift)
                                        {
                                            // First-half end on the processing date, moved to the
                                            // next day below when its text contains AM.
                                            DateTime dtmClosingFirstHalfDateTime = System.DateTime.Parse(dateString + " " + strShiftFirstTm);
                                            if (dtModifytime.Rows[ik]["ClosingTime"] != DBNull.Value && dtModifytime.Rows[ik]["ClosingTime"].ToString() != string.Empty)
                                            {
                                                // A matching rule clears any effective end set by a
                                                // second-session leave, so the closing time, when it
                                                // lies within the shift, becomes the end instead.
                                                strShiftFirstHalfEndTime = string.Empty;
                                                dtTemp = System.DateTime.Parse(dtModifytime.Rows[ik]["ClosingTime"].ToString());
                                                strClosingTime = dtTemp.ToShortTimeString();
                                                // The closing clock time gets a full date in
                                                // strIndateTmSplit: the next day for an AM closing
                                                // in an overnight shift or for any 24-hour shift,
                                                // otherwise the processing date.
                                                if (Shift12amBool && strClosingTime.Contains("AM"))
                                                {
                                                    strIndateTmSplit = dateString + " " + strClosingTime;
                                                    dtTemp = System.DateTime.Parse(strIndateTmSplit);
                                                    dtTemp = dtTemp.AddDays(1);
                                                    strIndateTmSplit = dtTemp.ToString();
                                                }
                                                else if (blnShiftMidNight)
                                                {
                                                    strIndateTmSplit = dateString + " " + strClosingTime;
                                                    dtTemp = System.DateTime.Parse(strIndateTmSplit);
                                                    dtTemp = dtTemp.AddDays(1);
                                                    strIndateTmSplit = dtTemp.ToString();
                                                }
                                                else
                                                {
                                                    strIndateTmSplit = dateString + " " + strClosingTime;
                                                }
                                                // A closing time outside the shift's start-to-end
                                                // span is dropped from strClosingTime, but
                                                // strIndateTmSplit keeps its dated value for the
                                                // next-day tests below.
                                                if (!(dtmShStartDateTime <= System.DateTime.Parse(strIndateTmSplit) && dtmShEndDateTime >= System.DateTime.Parse(strIndateTmSplit)))
                                                {
                                                    strClosingTime = string.Empty;
                                                }

                                                if (strShiftFirstTm.Contains("AM"))
                                                {
                                                    dtmClosingFirstHalfDateTime = dtmClosingFirstHalfDateTime.AddDays(1);
                                                }
                                            }
                                            // A closing at or before the first-half end, compared
                                            // by clock time or by full date, leaves no second half
                                            // to work, so the second half is marked Present.
                                            if ((System.DateTime.Parse(dtModifytime.Rows[ik]["ClosingTime"].ToString()) <= System.DateTime.Parse(strShiftFirstTm)) || (System.DateTime.Parse(strIndateTmSplit) <= dtmClosingFirstHalfDateTime))
                                            {
                                                anAttendance = "Present";
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex)
                            {
                                // Failures in this step log only the exception message and end the
                                // call without an update.
                                WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(TemporaryWeekDay); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.Message);
                                return;
                            }

                            // The effective end is still unset when there was no second-session
                            // leave or a closing rule cleared it, so it is chosen here; a closing
                            // time also reduces the expected hours.
                            if (strShiftFirstHalfEndTime == string.Empty)
                            {
                                if (strClosingTime != string.Empty)
                                {
                                    // The closing time becomes the effective end. One of three
                                    // rules below shrinks the expected hours and sets
                                    // blnVerifySecondHalf, so that WorkHrs is written from
                                    // shedule_clockDate.
                                    strShiftFirstHalfEndTime = strClosingTime;
                                    /* when employees clocking takes in next day ,fisthalf end time to be mid of second half*/
                                    if (System.DateTime.Parse(strIndateTmSplit) <= System.DateTime.Parse(dateString + " " + strShiftFirstTm))
                                    {
                                        // Closing inside the first half: expected hours are the
                                        // first-half hours less the gap from closing to first-half
                                        // end. First-half hours 04:00 and a 12:00 closing against
                                        // a 13:00 end give 03:00; the gap passes through its
                                        // string form to become a clock time.
                                        DateTime dtWorkingTmFirthalf = System.Convert.ToDateTime(dtableShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                        DateTime dtFirstHalfEnd = System.Convert.ToDateTime(strShiftFirstTm);
                                        DateTime dtClosing = System.Convert.ToDateTime(strShiftFirstHalfEndTime);
                                        TimeSpan tsFirstHalfWrkHrs = dtFirstHalfEnd.Subtract(dtClosing);
                                        DateTime dtFirstHalfWrkHrs = System.Convert.ToDateTime(tsFirstHalfWrkHrs.ToString());
                                        TimeSpan tsWorkHrs = dtWorkingTmFirthalf.Subtract(dtFirstHalfWrkHrs);
                                        shiftEndingDateTime = System.Convert.ToDateTime(tsWorkHrs.ToString());
                                        shedule_clockDate = GetTotalHours(tsWorkHrs);
                                        blnVerifySecondHalf = true;
                                    }
                                    else if (System.DateTime.Parse(strIndateTmSplit) >= System.DateTime.Parse(dateString + " " + strBreakStrtTm) && System.DateTime.Parse(strIndateTmSplit) <= System.DateTime.Parse(dateString + " " + strBreakEndTm))
                                    {
                                        // Closing inside the first break window: the time from
                                        // effective start to break start is taken off the total
                                        // hours. 08:00 total with a 09:00 start and a 13:00 break
                                        // start gives 08:00 minus 04:00, that is 04:00.
                                        string strBreakstrtTm = strBreakStrtTm;
                                        DateTime dtShiftStart = System.Convert.ToDateTime(shiftstartTime);
                                        DateTime dtBreakStart = System.Convert.ToDateTime(strBreakstrtTm);
                                        TimeSpan tsLunchHrs = dtBreakStart.Subtract(dtShiftStart);
                                        DateTime dtLunchHrs = System.Convert.ToDateTime(tsLunchHrs.ToString());
                                        TimeSpan tsWorkHrs = shiftEndingDateTime.Subtract(dtLunchHrs);
                                        shedule_clockDate = GetTotalHours(tsWorkHrs);
                                        blnVerifySecondHalf = true;
                                        shiftEndingDateTime = System.Convert.ToDateTime(tsWorkHrs.ToString());
                                    }
                                    else
                                    {
                                        // Closing at any other time: the gap from closing to shift
                                        // end is taken off the total. 08:00 total with an 18:00
                                        // end and a 16:00 closing gives 06:00 expected.
                                        DateTime dtShiftEnd = System.Convert.ToDateTime(ShiftEdTmAM);
                                        DateTime dtClosing = System.Convert.ToDateTime(strShiftFirstHalfEndTime);
                                        TimeSpan tsClosingGap = dtShiftEnd.Subtract(dtClosing);
                                        DateTime dtClosingGap = System.Convert.ToDateTime(tsClosingGap.ToString());
                                        TimeSpan tsWorkHrs = shiftEndingDateTime.Subtract(dtClosingGap);
                                        shedule_clockDate = GetTotalHours(tsWorkHrs);
                                        blnVerifySecondHalf = true;
                                        shiftEndingDateTime = shiftEndingDateTime - tsClosingGap;
                                    }


                                }
                                else if (dtPermissionEndtime.Rows.Count > 0)
                                {
                                    // No closing, but a permission: if the permission covers the
                                    // shift end, the effective end is the permission start;
                                    // otherwise it is the shift end.
                                    if (dtmShEndDateTime >= dtmPermissionFromDateTime && dtmShEndDateTime <= dtmPermissionToDateTime)
                                    {
                                        strShiftFirstHalfEndTime = dtPermissionEndtime.Rows[0]["Permission_FromTime"].ToString();
                                    }
                                    else
                                    {
                                        strShiftFirstHalfEndTime = strShiftEndingTime;
                                    }
                                }
                                else
                                {
                                    // No closing and no permission: the effective end is the shift
                                    // end.
                                    strShiftFirstHalfEndTime = strShiftEndingTime;
                                }
                            }

                            TimeSpan tsEarlyOutHrs = new TimeSpan();
                            // tsLunchHours is only the clock time of the effective end.
                            // dtmShSecndHlfBegnTm below is that end, or the closing time, on the
                            // processing date; it anchors early-out, after-shift overtime and the
                            // out-after-end gap.
                            dtTemp = System.DateTime.Parse(strShiftFirstHalfEndTime);
                            TimeSpan tsLunchHours = dtTemp.TimeOfDay;
                            DateTime dtmShiftsecondHalfStartDateTime = new DateTime();
                            // dtmFirstHalfEndDateTime is the shift's first-half end on the
                            // processing date; after a second-session leave, after-shift overtime
                            // runs from it.
                            DateTime dtmFirstHalfEndDateTime = System.DateTime.Parse(dateString + " " + dtmShFirstHalfEndTm.TimeOfDay.ToString());
                            DateTime dtmShSecndHlfBegnTm = new DateTime();
                            if (strClosingTime != string.Empty)
                            {
                                dtmShSecndHlfBegnTm = System.DateTime.Parse(dateString + " " + strClosingTime);
                            }
                            else
                            {
                                dtmShSecndHlfBegnTm = System.DateTime.Parse(dateString + " " + tsLunchHours.ToString());
                            }


                            // Both checks read the last two characters of each DateTime's default
                            // text. A PM start with an AM boundary moves the first-half end, or
                            // the second-half start below, to the next day.
                            if (dtShfstrtTm.ToString().Substring(dtShfstrtTm.ToString().Length - 2, 2) == "PM" && dtmFirstHalfEndDateTime.ToString().Substring(dtmFirstHalfEndDateTime.ToString().Length - 2, 2) == "AM")
                            {
                                dtmFirstHalfEndDateTime = dtmFirstHalfEndDateTime.AddDays(1);
                            }

                            // dtmSecondHalfStartDateTime marks where before-shift time stops after
                            // a first-session leave.
                            DateTime dtmSecondHalfStartDateTime = System.DateTime.Parse(dateString + " " + dtmShSecondHalfBegTm.TimeOfDay.ToString());
                            if (dtShfstrtTm.ToString().Substring(dtShfstrtTm.ToString().Length - 2, 2) == "PM" && dtmShSecondHalfBegTm.ToString().Substring(dtmShSecondHalfBegTm.ToString().Length - 2, 2) == "AM")
                            {
                                dtmSecondHalfStartDateTime = dtmSecondHalfStartDateTime.AddDays(1);
                            }

                            if (dtableShiftDetails.Rows[0]["Shift_GraceOutTime"] != DBNull.Value && dtableShiftDetails.Rows[0]["Shift_GraceOutTime"].ToString() != string.Empty)
                            {
                                strGraceOutTime = dtableShiftDetails.Rows[0]["Shift_GraceOutTime"].ToString();
                            }

                            // The early-out threshold is the effective end minus the grace-out
                            // allowance: an 18:00 end with 00:15 grace gives 17:45.
                            dtTemp = System.DateTime.Parse(dateString + " " + strGraceOutTime);
                            dtmShiftsecondHalfStartDateTime = dtmShSecndHlfBegnTm.Subtract(dtTemp.TimeOfDay);


                            // Overnight or 24-hour shifts with no dated closing move both the
                            // threshold and the end to the next day, unless anAttendance is "CL".
                            if ((Shift12amBool || blnShiftMidNight) && strIndateTmSplit == string.Empty && anAttendance != "CL")
                            {
                                dtmShiftsecondHalfStartDateTime = dtmShiftsecondHalfStartDateTime.AddDays(1);
                                dtmShSecndHlfBegnTm = dtmShSecndHlfBegnTm.AddDays(1);
                            }
                            else
                            {
                                bool blnClosingNextDay = false;
                                // A dated AM closing inside the shift, whose date differs from the
                                // shift end's date, moves only the threshold forward;
                                // blnClosingNextDay then prevents the second adjustment.
                                if ((Shift12amBool || blnShiftMidNight) && strIndateTmSplit != string.Empty && strIndateTmSplit.Contains("AM") && dtmShStartDateTime <= System.DateTime.Parse(strIndateTmSplit) && dtmShEndDateTime >= System.DateTime.Parse(strIndateTmSplit))
                                {
                                    DateTime dtmShEndDate = System.DateTime.Parse(dtmShEndDateTime.ToString("yyyy-MM-dd"));
                                    dtTemp = System.DateTime.Parse(strIndateTmSplit);
                                    if (dtmShEndDate != System.DateTime.Parse(dtTemp.ToString("yyyy-MM-dd")))
                                    {
                                        dtmShiftsecondHalfStartDateTime = dtmShiftsecondHalfStartDateTime.AddDays(1);
                                        blnClosingNextDay = true;
                                    }
                                }
                                // Otherwise, an AM closing time in an overnight or 24-hour shift
                                // moves both the threshold and the end, again except when
                                // anAttendance is "CL".
                                if (!blnClosingNextDay && (Shift12amBool || blnShiftMidNight) && strClosingTime.Contains("AM") && anAttendance != "CL")
                                {
                                    dtmShiftsecondHalfStartDateTime = dtmShiftsecondHalfStartDateTime.AddDays(1);
                                    dtmShSecndHlfBegnTm = dtmShSecndHlfBegnTm.AddDays(1);
                                }
                            }
                            if ((strIsHoliday != "Y") && (strLeaveDay != "Full Day"))
                            {
                                // An out time before the threshold counts as early out, measured
                                // up to the end itself. With an 18:00 end and 15 minutes' grace,
                                // an out time of 17:30 gives 30 minutes and 17:50 gives none.
                                if (dtLastOutDate < dtmShiftsecondHalfStartDateTime)
                                {
                                    tsEarlyOutHrs = dtmShSecndHlfBegnTm.Subtract(dtLastOutDate);
                                    dblTimeOTApplicable = double.Parse(tsEarlyOutHrs.TotalMinutes.ToString());
                                    strEarlyOut = GetTotalHours(tsEarlyOutHrs);
                                }
                                else
                                {
                                    strEarlyOut = "00:00";
                                    dblTimeOTApplicable = 0;
                                }
                            }
                            else
                            {
                                strEarlyOut = "00:00";
                                dblTimeOTApplicable = 0;
                            }


                            // Half-day leave resets expected hours to the half being worked: a
                            // second-session leave keeps the first-half hours, and a first-session
                            // leave keeps the second-half hours.
                            if (dtableLeaveDetails.Rows.Count > 0)
                            {
                                if (strLeaveDay == "Second Session")
                                {
                                    // shedule_clockDate also gets the raw column text, though it
                                    // reaches WorkHrs only if a closing rule set
                                    // blnVerifySecondHalf.
                                    shiftEndingDateTime = System.Convert.ToDateTime(dtableShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                    shedule_clockDate = System.Convert.ToString(dtableShiftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                }
                                else if (strLeaveDay == "First Session")
                                {
                                    shiftEndingDateTime = System.Convert.ToDateTime(dtableShiftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                    shedule_clockDate = System.Convert.ToString(dtableShiftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                }
                            }
                            else if (dtPermissionEndtime.Rows.Count > 0)
                            {

                                // Without leave, a permission shortens the expected hours, by
                                // No_Of_Hours when it has a value: 08:00 less 02:00 gives 06:00.
                                if (dtPermissionEndtime.Rows[0]["No_Of_Hours"] != DBNull.Value)
                                {
                                    if (System.Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"]) != string.Empty)
                                    {
                                        DateTime PermSubrctNoHrs = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"]));
                                        TimeSpan PersmForHalfLessHrs = shiftEndingDateTime.Subtract(PermSubrctNoHrs);
                                        shiftEndingDateTime = System.Convert.ToDateTime(PersmForHalfLessHrs.ToString());
                                        shedule_clockDate = GetTotalHours(PersmForHalfLessHrs);
                                    }
                                    else
                                    {
                                        // When No_Of_Hours is empty or null, the window length is
                                        // used instead. PermissonFromDT is read from
                                        // Permission_ToTime and PermissionToDT from
                                        // Permission_FromTime, so the subtraction gives to minus
                                        // from, a positive length.
                                        DateTime PermissonFromDT = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                        DateTime PermissionToDT = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));
                                        TimeSpan PermssnTmSplit = PermissonFromDT.Subtract(PermissionToDT);
                                        DateTime diffrPerHrs = System.Convert.ToDateTime(PermssnTmSplit.ToString());
                                        TimeSpan InitPermnHrs = shiftEndingDateTime.Subtract(diffrPerHrs);
                                        shiftEndingDateTime = System.Convert.ToDateTime(InitPermnHrs.ToString());
                                        shedule_clockDate = GetTotalHours(InitPermnHrs);
                                        // If the permission also covers the shift end, its length
                                        // is taken off worked minutes as well; a 16:00 to 18:00
                                        // permission removes 120 minutes.
                                        if (dtmShEndDateTime >= dtmPermissionFromDateTime && dtmShEndDateTime <= dtmPermissionToDateTime)
                                        {
                                            TimeSpan PermnNoDetailTot = dtmPermissionToDateTime.Subtract(dtmPermissionFromDateTime);
                                            dblTotalPresentHours = dblTotalPresentHours - PermnNoDetailTot.TotalMinutes;
                                        }
                                    }
                                }
                                else
                                {
                                    DateTime PermissonFromDT = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                    DateTime PermissionToDT = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));
                                    TimeSpan PermssnTmSplit = PermissonFromDT.Subtract(PermissionToDT);
                                    DateTime diffrPerHrs = System.Convert.ToDateTime(PermssnTmSplit.ToString());
                                    TimeSpan InitPermnHrs = shiftEndingDateTime.Subtract(diffrPerHrs);
                                    shiftEndingDateTime = System.Convert.ToDateTime(InitPermnHrs.ToString());
                                    shedule_clockDate = GetTotalHours(InitPermnHrs);
                                    if (dtmShEndDateTime >= dtmPermissionFromDateTime && dtmShEndDateTime <= dtmPermissionToDateTime)
                                    {
                                        TimeSpan PermnNoDetailTot = dtmPermissionToDateTime.Subtract(dtmPermissionFromDateTime);
                                        dblTotalPresentHours = dblTotalPresentHours - PermnNoDetailTot.TotalMinutes;
                                    }
                                }
                            }

                            /* linked overtime eligible concept*/

                            if (strIsHoliday != "Y")
                            {
                                /* overtime calculation starts*/
                                int intLevelID = System.Convert.ToInt32(GetLevelId(inEmployee_Code_Id, dtmShTotalWorkingHrs.ToString("yyyy-MM-dd")));
                                // Overtime settings for the employee's level: AfterShiftTime and
                                // BeforeShiftTime decide whether time after the end and before the
                                // start counts. A failure logs the message and ends the call.
                                try
                                {
                                    dtOTsetting = OverTimeStatus(intLevelID);
                                    if (dtOTsetting.Rows.Count > 0)
                                    {
                                        if (inOT_Eligible == "True" || InCompoffEligible == "True")
                                        {
                                            if (System.Convert.ToString(dtOTsetting.Rows[0]["AfterShiftTime"]) == "True")
                                            {
                                                // After a second-session leave, after-shift time
                                                // runs from the first-half end; otherwise it runs
                                                // from the effective end, and only when the last out
                                                // is later.
                                                if (strLeaveDay == "Second Session")
                                                {
                                                    if (dtLastOutDate > dtmFirstHalfEndDateTime)
                                                    {
                                                        tsShiftAfterTime = dtLastOutDate.Subtract(dtmFirstHalfEndDateTime);
                                                    }
                                                }
                                                else
                                                {
                                                    if (dtLastOutDate > dtmShSecndHlfBegnTm)
                                                    {
                                                        tsShiftAfterTime = dtLastOutDate.Subtract(dtmShSecndHlfBegnTm);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // When after-shift time does not count, its length
                                                // is kept in tsNoOTHours so the defined-hours rule
                                                // can remove it from worked time.
                                                if (dtLastOutDate > dtmShSecndHlfBegnTm)
                                                {
                                                    tsNoOTHours = dtLastOutDate.Subtract(dtmShSecndHlfBegnTm);
                                                }
                                            }
                                            // Before-shift time is added as a clock-time
                                            // difference: after a first-session leave up to the
                                            // second-half start, otherwise up to the effective
                                            // start.
                                            if (System.Convert.ToString(dtOTsetting.Rows[0]["BeforeShiftTime"]) == "True")
                                            {
                                                if (strLeaveDay == "First Session")
                                                {
                                                    // Example: an in time of 08:30 with a 09:00 boundary
                                                    // adds 30 minutes to tsShiftAfterTime, which then
                                                    // holds the after-shift and before-shift spans
                                                    // together.
                                                    if (dtFirstInDate < dtmSecondHalfStartDateTime)
                                                    {
                                                        tsShiftAfterTime = tsShiftAfterTime + (dtmSecondHalfStartDateTime.TimeOfDay).Subtract(dtFirstInDate.TimeOfDay);
                                                    }
                                                }
                                                else
                                                {
                                                    if (dtFirstInDate < System.DateTime.Parse(dateString + " " + Convert.ToString(lateInPermission)))
                                                    {
                                                        tsShiftAfterTime = tsShiftAfterTime + (dtShfstrtTm.TimeOfDay).Subtract(dtFirstInDate.TimeOfDay);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // When before-shift time does not count, its length
                                                // goes to tsNoOTBeforeHours instead.
                                                if (dtFirstInDate < System.DateTime.Parse(dateString + " " + Convert.ToString(lateInPermission)))
                                                {
                                                    tsNoOTBeforeHours = (dtShfstrtTm.TimeOfDay).Subtract(dtFirstInDate.TimeOfDay);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception Ex)
                                {
                                    WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(ShiftSettings); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.Message);
                                    return;
                                }

                                // HourlyAddGap is the out-after-end gap in minutes. The UPDATE
                                // uses it as the LateExit flag, and the extra-hours steps below
                                // may replace it.
                                if (dtLastOutDate > dtmShSecndHlfBegnTm)
                                {
                                    TimeSpan tsHourlyGap = new TimeSpan();
                                    tsHourlyGap = dtLastOutDate.Subtract(dtmShSecndHlfBegnTm);
                                    HourlyAddGap = double.Parse(tsHourlyGap.TotalMinutes.ToString());
                                    strOTTime = GetTotalHours(tsHourlyGap);
                                }
                                // The minimum and maximum overtime stay zero unless the employee
                                // is eligible, normal overtime is enabled and the shift sets them;
                                // only their time of day is kept.
                                if ((inOT_Eligible == "True" || InCompoffEligible == "True") && dblWorkingOverTime != 0)
                                {
                                    if (strMinTimeOT != "00:00")
                                    {
                                        dtTemp = System.DateTime.Parse(strMinTimeOT);
                                        tsWkHrMinOT = dtTemp.TimeOfDay;
                                    }
                                    if (strMaxTimeOT != "00:00")
                                    {
                                        dtTemp = System.DateTime.Parse(strMaxTimeOT);
                                        tsWkHrMaxOT = dtTemp.TimeOfDay;
                                    }
                                }
                            }
                            else
                            {
                                strOTTime = "00:00";
                                dblExtraMins = 0;
                                HourlyAddGap = 0;
                                strNormOT = "00:00";
                                dblNormOT = 0;
                            }


                        }

                        /* Calculating hrs Less */
                        double dblTotalHrsLess = 0;
                        // Hours less applies only to working shifts: expected minutes minus worked
                        // minutes when positive. 08:00 expected (480) with 450 worked gives 30
                        // minutes.
                        if (intShiftID != -1 && strIsHoliday != "Y")
                        {
                            double dblTotalHrsLess1 = 0;
                            dblTotalHrsLess1 = shiftEndingDateTime.Hour * 60 + shiftEndingDateTime.Minute;
                            if (dblTotalHrsLess1 > dblTotalPresentHours)
                            {
                                dblTotalHrsLess = dblTotalHrsLess1 - dblTotalPresentHours;
                                strHoursLess = TimeFormat(dblTotalHrsLess);
                            }
                        }

                        // Worked minutes become hh:mm text. Convert.ToInt32 rounds the remainder,
                        // so 479.6 minutes give 7 hours and 59.6 rounded to 60, which the carry
                        // turns into "08:00".
                        double dblHours = Math.Floor(dblTotalPresentHours / 60);
                        double dblMinutes = dblTotalPresentHours % 60;
                        int intHours = Convert.ToInt32(dblHours);
                        int intMins = Convert.ToInt32(dblMinutes);
                        if (Convert.ToInt32(dblMinutes) >= 60)
                        {
                            intMins = Convert.ToInt32(dblMinutes) % 60;
                            intHours = intHours + (Convert.ToInt32(dblMinutes) / 60);
                        }
                        strtWorkedHrs = intHours.ToString("00") + ":" + intMins.ToString("00");

                        // tsActualHrsWork is rebuilt from that text, so the overtime comparisons
                        // below work in whole minutes.
                        TimeSpan tsActualHrsWork = new TimeSpan(int.Parse(strtWorkedHrs.Split(':')[0]), int.Parse(strtWorkedHrs.Split(':')[1]), 0);
                        TimeSpan tsWorkedTime = new TimeSpan();
                        TimeSpan tsShiftWorkTime = new TimeSpan();
                        TimeSpan tsExtraHrs = new TimeSpan();

                        /* OT calculation*/
                        if (strIsHoliday != "Y")
                        {
                            // Normal overtime needs eligibility, a nonzero working-day value and a
                            // real shift.
                            if ((inOT_Eligible == "True" || InCompoffEligible == "True") && dblWorkingOverTime != 0)
                            {
                                if (intShiftID != -1)
                                {
                                    TimeSpan tsTotalHrsClacu = new TimeSpan();
                                    TimeSpan tsTotalHrsClacu1 = new TimeSpan();
                                    // With DefinedWorkhrs set, overtime comes from worked time
                                    // beyond the expected hours; otherwise, or with no settings
                                    // row, it comes from the after-shift and before-shift spans
                                    // gathered earlier.
                                    if (dtOTsetting.Rows.Count > 0 && System.Convert.ToString(dtOTsetting.Rows[0]["DefinedWorkhrs"]) == "True")
                                    {
                                        // Worked time not above the expected hours clears every
                                        // overtime figure, the special pairs included.
                                        if (tsActualHrsWork.TotalMinutes <= shiftEndingDateTime.TimeOfDay.TotalMinutes)
                                        {
                                            strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                            dblNormOT = Spec_OTmins1 = Spec_OTmins2 = 0;
                                        }
                                        else
                                        {
                                            tsWorkedTime = tsActualHrsWork;
                                            tsShiftWorkTime = shiftEndingDateTime.TimeOfDay;

                                            if (tsWorkedTime > tsShiftWorkTime)
                                            {
                                                // The full excess is recorded as HrsExtra and
                                                // ExtraMins before the minimum and maximum rules
                                                // trim the overtime.
                                                tsExtraHrs = tsWorkedTime - tsShiftWorkTime;
                                                strOTTime = GetTotalHours(tsExtraHrs);
                                                HourlyAddGap = tsExtraHrs.TotalMinutes;
                                                dblExtraMins = tsExtraHrs.TotalMinutes;
                                            }

                                            if (dtOTsetting.Rows[0]["AfterShiftTime"].ToString() == "True" || dtOTsetting.Rows[0]["BeforeShiftTime"].ToString() == "True")
                                            {
                                                tsTotalHrsClacu = tsActualHrsWork;
                                                // Only AfterShiftTime: time before the start is
                                                // removed. Only BeforeShiftTime: time after the end
                                                // is removed. Both: nothing is removed.
                                                if (dtOTsetting.Rows[0]["AfterShiftTime"].ToString() == "True" && dtOTsetting.Rows[0]["BeforeShiftTime"].ToString() == "False")
                                                {
                                                    tsTotalHrsClacu = tsTotalHrsClacu.Subtract(tsNoOTBeforeHours);
                                                }
                                                else if (dtOTsetting.Rows[0]["AfterShiftTime"].ToString() == "False" && dtOTsetting.Rows[0]["BeforeShiftTime"].ToString() == "True")
                                                {
                                                    tsTotalHrsClacu = tsTotalHrsClacu.Subtract(tsNoOTHours);
                                                }

                                                tsTotalHrsClacu1 = shiftEndingDateTime.TimeOfDay;

                                                // The overtime candidate is the adjusted worked time
                                                // minus the expected hours.
                                                tsTotalHrsClacu1 = tsTotalHrsClacu - tsTotalHrsClacu1;

                                                // Below the minimum gives none; between minimum and
                                                // maximum gives the candidate; above the maximum
                                                // gives the candidate only when both eligibility
                                                // flags are True, else the maximum. With min 00:30
                                                // and max 02:00, 01:10 gives 70 minutes and 03:00
                                                // gives 120 unless both flags are True.
                                                if (tsTotalHrsClacu1 < tsWkHrMinOT)
                                                {
                                                    dblOTApplicable = 0;
                                                    strOTApplicable = "N";
                                                }
                                                else if (tsTotalHrsClacu1 >= tsWkHrMinOT && tsTotalHrsClacu1 <= tsWkHrMaxOT)
                                                {
                                                    dblOTApplicable = double.Parse(tsTotalHrsClacu1.TotalMinutes.ToString());
                                                    strOTApplicable = "Y";
                                                }
                                                else if (tsTotalHrsClacu1 >= tsWkHrMaxOT)
                                                {
                                                    if ((inOT_Eligible == "True") && (InCompoffEligible == "True"))
                                                    {
                                                        dblOTApplicable = double.Parse(tsTotalHrsClacu1.TotalMinutes.ToString());
                                                        strOTApplicable = "Y";
                                                    }
                                                    else
                                                    {
                                                        dblOTApplicable = double.Parse(tsWkHrMaxOT.TotalMinutes.ToString());
                                                        strOTApplicable = "Y";
                                                    }
                                                }
                                                if (strOTApplicable == "Y")
                                                {
                                                    // GetOvertimeDetails turns the applicable minutes
                                                    // into normal overtime; the value read back from
                                                    // NormalOTmins replaces dblOTApplicable.
                                                    GetOvertimeDetails(dtFirstInDate, dtLastOutDate, gintCompanyId, dblOTApplicable, dblWorkingOverTime, inIsOTRoundOff, inShiftSettingsId, "", intShiftID, dtmShTotalWorkingHrs);
                                                    strNormOT = strNormalOT;
                                                    dblNormOT = dblOTApplicable = NormalOTmins;
                                                }
                                                else
                                                {
                                                    strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                                    dblNormOT = Spec_OTmins1 = Spec_OTmins2 = 0;
                                                }
                                            }
                                            else
                                            {
                                                strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                                dblNormOT = Spec_OTmins1 = Spec_OTmins2 = 0;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without defined work hours, the after-shift plus
                                        // before-shift minutes go to GetOvertimeDetails, and the
                                        // result also sets HrsExtra and ExtraMins.
                                        GetOvertimeDetails(dtFirstInDate, dtLastOutDate, gintCompanyId, tsShiftAfterTime.TotalMinutes, dblWorkingOverTime, inIsOTRoundOff, inShiftSettingsId, "", intShiftID, dtmShTotalWorkingHrs);
                                        strNormOT = strNormalOT;
                                        dblNormOT = NormalOTmins;
                                        strOTTime = ConvertMinutesToHoursMins(dblNormOT);
                                        dblExtraMins = dblNormOT;
                                    }
                                }
                            }
                            else
                            {
                                // Not eligible, or no working-day value: there is no normal
                                // overtime, but time beyond the expected hours is still shown as
                                // extra.
                                strNormOT = "00:00";
                                dblNormOT = 0;
                                if (intShiftID != -1)
                                {
                                    tsWorkedTime = tsActualHrsWork;
                                    tsShiftWorkTime = shiftEndingDateTime.TimeOfDay;
                                    if (tsWorkedTime > tsShiftWorkTime)
                                    {
                                        tsExtraHrs = tsWorkedTime - tsShiftWorkTime;
                                        strOTTime = GetTotalHours(tsExtraHrs);
                                        HourlyAddGap = tsExtraHrs.TotalMinutes;
                                        dblExtraMins = tsExtraHrs.TotalMinutes;
                                    }
                                }
                                else
                                {
                                    // For a weekly off with shift -1, tsShiftWorkTime is still
                                    // zero, so all worked time is extra.
                                    tsWorkedTime = tsActualHrsWork;
                                    tsExtraHrs = tsWorkedTime - tsShiftWorkTime;
                                    strOTTime = GetTotalHours(tsExtraHrs);
                                    HourlyAddGap = tsExtraHrs.TotalMinutes;
                                    dblExtraMins = tsExtraHrs.TotalMinutes;
                                }
                            }
                        }
                        else
                        {
                            // On a holiday every worked minute is shown as extra.
                            tsWorkedTime = tsActualHrsWork;
                            tsExtraHrs = tsWorkedTime;
                            strOTTime = GetTotalHours(tsExtraHrs);
                            HourlyAddGap = tsExtraHrs.TotalMinutes;
                            dblExtraMins = tsExtraHrs.TotalMinutes;
                        }

                        double dblTotalOTMins = 0;
                        // Total overtime rounds the sum of holiday, weekly-off and normal minutes;
                        // by the branches above only one of them can be nonzero for a given day
                        // type.
                        dblTotalOTMins = System.Math.Round((dblHoliOTMins + dblWeekOffOTmins + dblNormOT), 0);

                        /* C.O.Work Status is present set action to 'BL' is bonus leave other wise no */
                        if (inStatus == "BL")
                        {
                            // A BL status resets the bonus leave for the employee and date before
                            // the row is rewritten.
                            ResetBonusLeave(inEmployee_Code_Id, dtmShTotalWorkingHrs);
                        }
                        try
                        {
                            string strUpdateQry = string.Empty;
                            string strOverTimeStatusQry = string.Empty;
                            string strBreakHrs = "00";
                            string strBreakMins = "00";
                            string strLunchHrs = "00";
                            string strLunchMins = "00";
                            // Break minutes become hh:mm text with single-digit parts zero-padded:
                            // 90 gives "01:30" and 45 gives "00:45".
                            if (dblPollBreakHours >= 60)
                            {
                                strBreakHrs = Convert.ToInt32(dblPollBreakHours / 60).ToString().Length > 1 ? Convert.ToInt32(dblPollBreakHours / 60).ToString() : "0" + Convert.ToString((Math.Floor(dblPollBreakHours / 60)));
                                strBreakMins = Convert.ToInt32(dblPollBreakHours % 60).ToString().Length > 1 ? Convert.ToInt32(dblPollBreakHours % 60).ToString() : "0" + Convert.ToString((dblPollBreakHours % 60));
                            }
                            else
                            {
                                strBreakHrs = "00";
                                strBreakMins = Convert.ToInt32(dblPollBreakHours % 60).ToString().Length > 1 ? Convert.ToInt32(dblPollBreakHours % 60).ToString() : "0" + Convert.ToString((dblPollBreakHours % 60));
                            }
                            // Lunch minutes are formatted the same way as break minutes.
                            if (dblLunchHrs >= 60)
                            {
                                strLunchHrs = Convert.ToInt32(dblLunchHrs / 60).ToString().Length > 1 ? Convert.ToInt32(dblLunchHrs / 60).ToString() : "0" + Convert.ToString((Math.Floor(dblLunchHrs / 60)));
                                strLunchMins = Convert.ToInt32(dblLunchHrs % 60).ToString().Length > 1 ? Convert.ToInt32(dblLunchHrs % 60).ToString() : "0" + Convert.ToString((dblLunchHrs % 60));
                            }
                            else
                            {
                                strLunchHrs = "00";
                                strLunchMins = Convert.ToInt32(dblLunchHrs % 60).ToString().Length > 1 ? Convert.ToInt32(dblLunchHrs % 60).ToString() : "0" + Convert.ToString((dblLunchHrs % 60));
                            }

                            TimeSpan tsEarlyEntryHrs = new TimeSpan();
                            TimeSpan tsLateExitHrs = new TimeSpan();
                            // Early entry is measured against the scheduled shift start, both
                            // parsed as clock times on today's date: a 09:00 start and an 08:40 in
                            // time give 20 minutes.
                            if (strInTime != "" && intShiftID != -1 && strIsHoliday != "Y" && strLeaveDay != "Full Day" && System.DateTime.Parse(strShiftStartingTime) > System.DateTime.Parse(strInTime))
                            {
                                dtTemp = System.DateTime.Parse(strShiftStartingTime);
                                tsEarlyEntryHrs = dtTemp.Subtract(System.DateTime.Parse(strInTime));
                                dblEarlyEntryMins = double.Parse(System.Convert.ToString(tsEarlyEntryHrs.TotalMinutes));
                                strEarlyIn = GetTotalHours(tsEarlyEntryHrs);
                            }
                            // Late exit is measured against the effective end: an effective end of
                            // 18:00 and an out time of 18:45 give 45 minutes.
                            if (strOutTime != "" && intShiftID != -1 && strIsHoliday != "Y" && strLeaveDay != "Full Day" && System.DateTime.Parse(strShiftFirstHalfEndTime) < System.DateTime.Parse(strOutTime))
                            {
                                dtTemp = System.DateTime.Parse(strOutTime);
                                tsLateExitHrs = dtTemp.Subtract(System.DateTime.Parse(strShiftFirstHalfEndTime));
                                dblLateExitMins = double.Parse(System.Convert.ToString(tsLateExitHrs.TotalMinutes));
                                strLateOut = GetTotalHours(tsLateExitHrs);
                            }
                            // Straight shifts with any punch are Present for both halves unless
                            // the day is a holiday or off.
                            if (IsStraighShiftBool)
                            {
                                if (strInTime != "" || strOutTime != "")
                                {
                                    if (strIsHoliday != "Y" && intShiftID != -1)
                                    {
                                        fnAttendance = "Present";
                                        anAttendance = "Present";
                                    }
                                }
                            }
                            // Worked time not above the expected hours also clears the special
                            // overtime pairs. On holidays and off days the expected time is zero,
                            // so this fires there only when nothing was worked.
                            if (tsActualHrsWork.TotalMinutes <= shiftEndingDateTime.TimeOfDay.TotalMinutes)
                            {
                                strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                dblNormOT = Spec_OTmins1 = Spec_OTmins2 = 0;
                            }

                            // The UPDATE text is assembled piece by piece. Quotes in the
                            // attendance codes and leave code are doubled, other text passes
                            // through EscapeSqlLiteral, and negative minute values are written as
                            // 0.
                            strUpdateQry = "UPDATE TA_Tbl_ProcessedData SET InTime =N'" + strInTime + "',OutTime =N'" + strOutTime + "',Shift_Id = " + intShiftID +
                                ",LateIn =N'" + strLateIn + "',LateInMins = " + (dblLateInMins > 0 ? dblLateInMins : 0) + ",EarlyOut =N'" + strEarlyOut + "',EarlyOutMins = " + (dblTimeOTApplicable > 0 ? dblTimeOTApplicable : 0) +
                                ",HrsOT =N'" + strTotHoursWorkOT + "', NormOT =N'" + strNormOT + "',Status = NULL,";


                            // HrsWork is the formatted worked time, or "00:00" when nothing
                            // remains after deductions.
                            if (dblTotalPresentHours > 0)
                            {
                                strUpdateQry = strUpdateQry + "HrsWork =N'" + strtWorkedHrs + "',";
                            }
                            else
                            {
                                strUpdateQry += "HrsWork =N'00:00',";
                            }

                            // This path writes Attendance as Present in every case; the half codes
                            // carry the detail of the day.
                            strUpdateQry = strUpdateQry + "OffOT =N'" + strWeekOffOt + "', HolOT =N'" + strHoliOt + "', Attendance =N'Present',";
                            strUpdateQry = strUpdateQry + "FNAttendanceCode=N'" + fnAttendance.Replace("'", "''") + "' , ANAttendanceCode=N'" + anAttendance.Replace("'", "''") + "',";
                            // Break and lunch columns get the hh:mm text built above, and the
                            // minute columns get the raw totals.
                            strUpdateQry = strUpdateQry + "BreakHrs =N'" + strBreakHrs + ":" + strBreakMins + "',";

                            strUpdateQry = strUpdateQry + "LunchHrs =N'" + strLunchHrs + ":" + strLunchMins + "',";
                            strUpdateQry = strUpdateQry + "HoursWorkInMins=N'" + (dblTotalPresentHours > 0 ? dblTotalPresentHours : 0) + "',";
                            strUpdateQry = strUpdateQry + "BreakHrsInMins=N'" + (dblPollBreakHours > 0 ? dblPollBreakHours : 0) + "',";
                            strUpdateQry = strUpdateQry + "LunchHrsInMins=N'" + (dblLunchHrs > 0 ? dblLunchHrs : 0) + "',";
                            strUpdateQry = strUpdateQry + "YearSettingId=N'" + intActiveSettingId.ToString() + "',";
                            // In and out dates are the short date strings taken from the punches.
                            strUpdateQry = strUpdateQry + " Indate=N'" + strInDate + "' , Outdate=N'" + strOutDate + "',";
                            strUpdateQry = strUpdateQry + " Inpunch=N'" + EscapeSqlLiteral(resultInPunch) + "' , Outpunch=N'" + EscapeSqlLiteral(resultOutPunch) + "',";

                            // The special overtime pairs go to one column group by day type
                            // (holiday, weekly off or normal), and the other two groups are zeroed
                            // so earlier values in the row are replaced.
                            if (intCheckHoliday != 0)
                            {
                                strUpdateQry = strUpdateQry + " SPEC_HOLOT1=N'" + strspecialOT1 + "',";
                                strUpdateQry = strUpdateQry + " SPEC_HOLOTMins1=N'" + ((Spec_OTmins1 > 0) ? Convert.ToInt64(Spec_OTmins1) : 0) + "',";
                                strUpdateQry = strUpdateQry + " SPEC_HOLOT2=N'" + strspecialOT2 + "',";
                                strUpdateQry = strUpdateQry + " SPEC_HOLOTMins2=N'" + ((Spec_OTmins2 > 0) ? Convert.ToInt64(Spec_OTmins2) : 0) + "',";

                                strUpdateQry += " SPEC_OffOT1=N'00:00',";
                                strUpdateQry += " SPEC_OffOTMins1=0,";
                                strUpdateQry += " SPEC_OffOT2=N'00:00',";
                                strUpdateQry += " SPEC_OffOTMins2=0,";
                                strUpdateQry += " SPEC_NormOT1=N'00:00',";
                                strUpdateQry += " SPEC_NormOTMins1=0,";
                                strUpdateQry += " SPEC_NormOT2=N'00:00',";
                                strUpdateQry += " SPEC_NormOTMins2=0,";
                            }
                            else if (intShiftID == -1 || iPerWeekOff == 1)
                            {
                                strUpdateQry = strUpdateQry + " SPEC_OffOT1=N'" + strspecialOT1 + "',";
                                strUpdateQry = strUpdateQry + " SPEC_OffOTMins1=N'" + ((Spec_OTmins1 > 0) ? Convert.ToInt64(Spec_OTmins1) : 0) + "',";
                                strUpdateQry = strUpdateQry + " SPEC_OffOT2=N'" + strspecialOT2 + "',";
                                strUpdateQry = strUpdateQry + " SPEC_OffOTMins2=N'" + ((Spec_OTmins2 > 0) ? Convert.ToInt64(Spec_OTmins2) : 0) + "',";
                                strUpdateQry += " SPEC_HOLOT1=N'00:00',";
                                strUpdateQry += " SPEC_HOLOTMins1=0,";
                                strUpdateQry += " SPEC_HOLOT2=N'00:00',";
                                strUpdateQry += " SPEC_HOLOTMins2=0,";
                                strUpdateQry += " SPEC_NormOT1=N'00:00',";
                                strUpdateQry += " SPEC_NormOTMins1=0,";
                                strUpdateQry += " SPEC_NormOT2=N'00:00',";
                                strUpdateQry += " SPEC_NormOTMins2=0,";
                            }
                            else
                            {
                                strUpdateQry = strUpdateQry + " SPEC_NormOT1=N'" + strspecialOT1 + "',";
                                strUpdateQry = strUpdateQry + " SPEC_NormOTMins1=N'" + ((Spec_OTmins1 > 0) ? Convert.ToInt64(Spec_OTmins1) : 0) + "',";
                                strUpdateQry = strUpdateQry + " SPEC_NormOT2=N'" + strspecialOT2 + "',";
                                strUpdateQry = strUpdateQry + " SPEC_NormOTMins2=N'" + ((Spec_OTmins2 > 0) ? Convert.ToInt64(Spec_OTmins2) : 0) + "',";

                                strUpdateQry += " SPEC_OffOT1=N'00:00',";
                                strUpdateQry += " SPEC_OffOTMins1=0,";
                                strUpdateQry += " SPEC_OffOT2=N'00:00',";
                                strUpdateQry += " SPEC_OffOTMins2=0,";
                                strUpdateQry += " SPEC_HOLOT1=N'00:00',";
                                strUpdateQry += " SPEC_HOLOTMins1=0,";
                                strUpdateQry += " SPEC_HOLOT2=N'00:00',";
                                strUpdateQry += " SPEC_HOLOTMins2=0,";
                            }

                            // Permission columns: the to-minus-from span's text, such as
                            // "02:00:00" for 14:00 to 16:00, is passed to
                            // ConvertHoursMinsToMinutes, and the raw No_Of_Hours text goes to
                            // PermissionHrs.
                            if (dtPermissionEndtime.Rows.Count > 0)
                            {
                                DateTime PermssnEndTm = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                DateTime PermssnStrtTm = System.Convert.ToDateTime(System.Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));
                                TimeSpan PermTmDiff = PermssnEndTm.Subtract(PermssnStrtTm);
                                strUpdateQry = strUpdateQry + "PermissionHrsInMins=N'" + ConvertHoursMinsToMinutes(PermTmDiff.ToString()).ToString() + "',";
                                strUpdateQry = strUpdateQry + "PermissionHrs =N'" + EscapeSqlLiteral(System.Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"])) + "',";
                            }
                            else
                            {
                                strUpdateQry += "PermissionHrsInMins= 0,";
                                strUpdateQry += "PermissionHrs =N'00:00',";
                            }
                            // Working shifts store the start and end as "hh:mm tt"; off days store
                            // NULL shift times and work hours.
                            if (intShiftID > 0)
                            {
                                string strClearHrs = string.Empty;
                                string strClearMins = string.Empty;
                                if (ShiftStTmAM != "")
                                {
                                    strUpdateQry += "Shift_StartTime =N'" + DateTime.Parse(ShiftStTmAM).ToString("hh:mm tt") + "',";
                                }

                                if (ShiftEdTmAM != "")
                                {
                                    strUpdateQry += "Shift_EndTime =N'" + DateTime.Parse(ShiftEdTmAM).ToString("hh:mm tt") + "',";
                                }
                                // Expected work hours: zero on a full-day leave, shedule_clockDate
                                // after a closing adjustment (with no WorkHoursInMins), otherwise
                                // the adjusted shiftEndingDateTime.
                                if (strLeaveDay == "Full Day")
                                {
                                    strUpdateQry += "WorkHrs =N'00:00'";
                                    strUpdateQry += ",WorkHoursInMins =N'0'";
                                }
                                else if (blnVerifySecondHalf)
                                {
                                    strUpdateQry = strUpdateQry + "WorkHrs =N'" + EscapeSqlLiteral(shedule_clockDate) + "'";
                                }
                                else
                                {
                                    // Hours and minutes are zero-padded by hand: 8:30 gives
                                    // "08:30" and 510 minutes.
                                    strClearHrs = shiftEndingDateTime.Hour.ToString().Length > 1 ? shiftEndingDateTime.Hour.ToString() : "0" + shiftEndingDateTime.Hour.ToString();
                                    strClearMins = shiftEndingDateTime.Minute.ToString().Length > 1 ? shiftEndingDateTime.Minute.ToString() : "0" + shiftEndingDateTime.Minute.ToString();
                                    strUpdateQry = strUpdateQry + "WorkHrs =N'" + (strClearHrs + ":" + strClearMins) + "'";
                                    strUpdateQry = strUpdateQry + ",WorkHoursInMins =N'" + ((shiftEndingDateTime.Hour) * 60 + shiftEndingDateTime.Minute).ToString() + "'";
                                }
                            }
                            else
                            {
                                strUpdateQry += "Shift_StartTime = NULL,";
                                strUpdateQry += "Shift_EndTime = NULL,";
                                strUpdateQry += "WorkHrs = NULL";
                            }


                            // Overtime status when there is overtime and a global status: both
                            // flags True keep any existing TA_Tbl_OverTimeStatus entry for this
                            // record or else set Pending, and a single flag takes the global
                            // status.
                            if (dblTotalOTMins > 0 && gStrOverTimeStatus != string.Empty)
                            {
                                if (inOT_Eligible == "True" && InCompoffEligible == "True")
                                {
                                    strOverTimeStatusQry = "select * from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID;

                                    if (objDatafunction.ExeQuery(strOverTimeStatusQry, "TA_Tbl_OverTimeStatus").Rows.Count > 0)
                                    {
                                        // The existing status is copied by a subquery inside the
                                        // UPDATE itself.
                                        strUpdateQry = strUpdateQry + ",OvertimeStatus = (select OverTimeStatus from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + ")";
                                    }
                                    else
                                    {
                                        strUpdateQry += ",OvertimeStatus =N'Pending'";
                                    }
                                }
                                else if (inOT_Eligible == "True" || InCompoffEligible == "True")
                                {
                                    strUpdateQry = strUpdateQry + ",OvertimeStatus =N'" + EscapeSqlLiteral(gStrOverTimeStatus) + "'";
                                }
                            }
                            else if (inOT_Eligible == "True" && InCompoffEligible == "True")
                            {
                                // Without overtime, both flags True still keep an existing status
                                // or set Pending, a single flag clears it to NULL, and with
                                // neither flag the column is left untouched.
                                strOverTimeStatusQry = "select * from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID;
                                if (objDatafunction.ExeQuery(strOverTimeStatusQry, "TA_Tbl_OverTimeStatus").Rows.Count > 0)
                                {
                                    strUpdateQry = strUpdateQry + ",OvertimeStatus = (select OverTimeStatus from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + ")";
                                }
                                else
                                {
                                    strUpdateQry += ",OvertimeStatus =N'Pending'";
                                }
                            }
                            else if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                strUpdateQry += ",OvertimeStatus =NULL";
                            }

                            // Early-entry and late-exit flags apply only to working shifts on
                            // non-holidays.
                            if (intShiftID != -1 && strIsHoliday != "Y")
                            {
                                if (strInTime != "")
                                {
                                    // The flag compares the in time with the effective start,
                                    // while the minutes written were measured against the
                                    // scheduled start.
                                    if (System.DateTime.Parse(shiftstartTime) > System.DateTime.Parse(strInTime))
                                    {
                                        strUpdateQry += ",EarlyEntry = 1";
                                        strUpdateQry = strUpdateQry + ",EarlyInmins = " + (dblEarlyEntryMins > 0 ? dblEarlyEntryMins : 0);
                                        strUpdateQry = strUpdateQry + ",EarlyInHrs =N'" + strEarlyIn + "'";
                                    }
                                    else
                                    {
                                        strUpdateQry += ",EarlyEntry = 0";
                                        strUpdateQry += ",EarlyInmins = 0";
                                        strUpdateQry += ",EarlyInHrs =N'00:00'";
                                    }
                                }
                                else
                                {
                                    strUpdateQry += ",EarlyEntry = 0";
                                    strUpdateQry += ",EarlyInmins = 0";
                                    strUpdateQry += ",EarlyInHrs =N'00:00'";
                                }

                                // LateExit follows HourlyAddGap, which holds the out-after-end gap
                                // or the extra hours set above, while the minutes come from
                                // dblLateExitMins.
                                if (HourlyAddGap > 0)
                                {
                                    strUpdateQry += ",LateExit = 1";
                                    strUpdateQry = strUpdateQry + ",lateExitMins =" + (dblLateExitMins > 0 ? dblLateExitMins : 0);
                                    strUpdateQry = strUpdateQry + ",lateExitHours =N'" + strLateOut + "'";
                                }
                                else
                                {
                                    strUpdateQry += ",LateExit = 0";
                                    strUpdateQry += ",lateExitMins =0";
                                    strUpdateQry += ",lateExitHours =N'00:00'";
                                }
                            }
                            else
                            {
                                strUpdateQry += ",LateExit = 0,EarlyEntry = 0";
                                strUpdateQry += ",lateExitMins =0";
                                strUpdateQry += ",lateExitHours =0";
                                strUpdateQry += ",EarlyInmins = 0";
                                strUpdateQry += ",EarlyInHrs =N'00:00'";
                            }

                            // Common columns finish the SET list, and ProcessFlag = 1 marks the
                            // row as processed.
                            strUpdateQry = strUpdateQry + ",HrsLess =N'" + strHoursLess + "',HrsExtra =N'" + strOTTime + "',ExtraMins = " + (dblExtraMins > 0 ? dblExtraMins : 0) + ",OtMins = " + (dblTotalOTMins > 0 ? dblTotalOTMins : 0) + ",TotalDays = " + (dblTotalDaysResult > 0 ? dblTotalDaysResult : 0) + ",LeaveCode =N'" + strLeaveCode.Replace("'", "''") + "',ProcessFlag = 1 ";
                            strUpdateQry = strUpdateQry + ",LessHoursInMins =N'" + (dblTotalHrsLess > 0 ? dblTotalHrsLess : 0) + "'";
                            strUpdateQry = strUpdateQry + ",Level_Id=N'" + EscapeSqlLiteral(levelId) + "'";
                            strUpdateQry = strUpdateQry + "WHERE Process_Rec_ID = " + inProcess_Rec_ID.ToString();
                            if (strUpdateQry != string.Empty)
                            {
                                // The complete statement is passed as one parameter to
                                // Proc_Ta_UpdateProcessedDataForService to be run. A failure is
                                // logged and ends the call.
                                OleDbParameter prmUpdateQuery = new OleDbParameter("@UpdateQuery", strUpdateQry);
                                OleDbParameter[] prmarraySP = { prmUpdateQuery };
                                objDatafunction.SP_Execute(prmarraySP, "Proc_Ta_UpdateProcessedDataForService");
                            }
                        }
                        catch (Exception Ex)
                        {
                            WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData1); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.ToString());
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Single punch: only times, halves, early/late flags and leave counts
                            // are stored; worked, break and lunch figures are zeroed.
                            bool blnShift12am = false;
                            DateTime dtmShStart = new DateTime();
                            DateTime dtmShEnd = new DateTime();
                            string strShStartAM = string.Empty;
                            string strShEndAM = string.Empty;
                            // Shift 0 is excluded here along with -1 and holidays; the PM-to-AM
                            // test is the same one used in the full path.
                            if (intShiftID != -1 && intShiftID != 0 && strIsHoliday != "Y")
                            {
                                dtmShStart = System.DateTime.Parse(dateString + " " + strShiftStartingTime);
                                dtmShEnd = System.DateTime.Parse(dateString + " " + strShiftEndingTime);
                                strShStartAM = dtmShStart.ToString("hh:mm:ss tt");
                                strShEndAM = dtmShEnd.ToString("hh:mm:ss tt");
                                if (strShStartAM.Substring(9, 2) == "PM" && strShEndAM.Substring(9, 2) == "AM")
                                {
                                    blnShift12am = true;
                                }
                                // With only an in punch, late entry comes from CalculateLateEntry,
                                // which receives the start, grace, second-half start and in time.
                                if (blnIsFirstIn && !blnIsLastOut)
                                {
                                    TimeSpan tsLateEntry = new TimeSpan();
                                    if (strInTime == string.Empty)
                                    {
                                        strInTime = inInTime;
                                    }
                                    tsLateEntry = CalculateLateEntry(inEmployee_Code_Id, dtmShTotalWorkingHrs, strShiftStartingTime, strGraceIntime, strShiftSecndTm, tsStartTime, dtFirstInDate, dateString);
                                    dblLateInMins = double.Parse(tsLateEntry.TotalMinutes.ToString());
                                    strLateIn = GetTotalHours(tsLateEntry);
                                }
                            }

                            string strUpdateQry = string.Empty;
                            strUpdateQry = "UPDATE TA_Tbl_ProcessedData SET Shift_Id = " + intShiftID.ToString();
                            // A missing in punch writes NULL in-time fields and zero lateness.
                            if (strInTime == string.Empty)
                            {
                                strUpdateQry += ",InTime = NULL,LateIn='00:00',LateInMins=0";
                                strUpdateQry += " ,Indate=NULL";
                                strUpdateQry += " ,Inpunch=NULL";
                            }
                            else
                            {
                                strUpdateQry = strUpdateQry + ",InTime = '" + EscapeSqlLiteral(strInTime) + "',LateIn = '" + strLateIn + "',LateInMins = " + (dblLateInMins > 0 ? dblLateInMins : 0);
                                strUpdateQry = strUpdateQry + " ,Indate='" + strInDate + "'";
                                strUpdateQry = strUpdateQry + " ,Inpunch='" + EscapeSqlLiteral(resultInPunch) + "' ";
                            }
                            if (strOutTime == string.Empty)
                            {
                                // A missing out punch writes NULL out fields and also zeroes
                                // early-out, extra time, overtime and the overtime status, since
                                // none of them can be computed.
                                strUpdateQry += ",OutTime = NULL,EarlyOut='00:00',EarlyOutMins=0,HrsExtra='00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT='00:00',OffOT='00:00',HolOT='00:00'";
                                strUpdateQry += " ,Outdate=NULL";
                                strUpdateQry += " ,Outpunch=NULL";
                            }
                            else
                            {
                                strUpdateQry = strUpdateQry + ",OutTime = '" + strOutTime + "'";
                                strUpdateQry = strUpdateQry + " ,Outdate='" + strOutDate + "'";
                                strUpdateQry = strUpdateQry + " ,Outpunch='" + EscapeSqlLiteral(resultOutPunch) + "'";
                            }

                            bool blnShift12pm = false;
                            // The first-half end is dated, and it moves to the next day for a PM
                            // start with an AM first-half end, as in the full path.
                            DateTime dtmFirstHalfEnd = System.DateTime.Parse(dateString + " " + strShiftFirstTm);
                            DateTime dtmShStartTime = System.DateTime.Parse(dateString + " " + strShiftStartingTime);
                            string strShStartTm = dtmShStartTime.ToString("hh:mm:ss tt");
                            if (strShStartTm.Substring(strShStartTm.Length - 2, 2) == "PM" && strShiftFirstTm.Substring(strShiftFirstTm.Length - 2, 2) == "AM")
                            {
                                blnShift12pm = true;
                                dtmFirstHalfEnd = dtmFirstHalfEnd.AddDays(1);
                            }
                            if (intShiftID != -1)
                            {
                                if (strLeaveDay != "Full Day")
                                {
                                    // Each half is judged only from its own punch, using the same
                                    // clock-time rules as the full path; a half without its punch
                                    // keeps its earlier value.
                                    if (strInTime != string.Empty && strShiftFirstTm != "")
                                    {
                                        dtTemp = System.DateTime.Parse(resultInDate);
                                        dtTemp = System.DateTime.Parse(dtTemp.ToShortTimeString());
                                        DateTime dtMorngShift = System.DateTime.Parse(strShiftFirstTm);
                                        TimeSpan tsFirstHalfDiff = dtTemp.Subtract(System.DateTime.Parse(dtMorngShift.ToShortTimeString()));
                                        if (blnShift12am)
                                        {
                                            if (resultInDate.Substring(resultInDate.Length - 2, 2) == "PM" && strShiftFirstTm.Substring(strShiftFirstTm.Length - 2, 2) == "AM")
                                            {
                                                dtTemp = System.DateTime.Parse(resultInDate);
                                                dtTemp = System.DateTime.Parse(dtTemp.ToShortTimeString());
                                                dtMorngShift = System.DateTime.Parse(strShiftFirstTm);
                                                dtMorngShift = dtMorngShift.AddDays(1);
                                                tsFirstHalfDiff = dtTemp.Subtract(System.DateTime.Parse(dtMorngShift.ToShortTimeString()));
                                                fnAttendance = tsFirstHalfDiff.TotalMinutes > 0 ? "Present" : "Absent";
                                            }
                                            else if (blnShift12pm)
                                            {
                                                fnAttendance = System.DateTime.Parse(resultInDate) >= dtmShStartTime && System.DateTime.Parse(resultInDate) <= dtmFirstHalfEnd ? "Present" : "Absent";
                                            }
                                            else
                                            {
                                                fnAttendance = tsFirstHalfDiff.TotalMinutes < 0 ? "Present" : "Absent";
                                            }
                                        }
                                        else
                                        {
                                            fnAttendance = tsFirstHalfDiff.TotalMinutes < 0 ? "Present" : "Absent";
                                        }
                                    }
                                    // The second half is Present when the out punch is after the
                                    // second-half start, with an AM start dated to the next day in
                                    // an overnight shift.
                                    if (strOutTime != string.Empty && strShiftSecndTm != string.Empty)
                                    {
                                        TimeSpan tsSecondHalfDiff = new TimeSpan();
                                        if (blnShift12am)
                                        {
                                            if (strShiftSecndTm.Substring(strShiftSecndTm.Length - 2, 2) == "AM")
                                            {
                                                dtTemp = System.Convert.ToDateTime(resultOutDate);
                                                tsSecondHalfDiff = dtTemp.Subtract(System.Convert.ToDateTime(dtmShTotalWorkingHrs.AddDays(1).ToString("yyyy-MM-dd") + " " + strShiftSecndTm));
                                            }
                                            else
                                            {
                                                dtTemp = System.Convert.ToDateTime(resultOutDate);
                                                tsSecondHalfDiff = dtTemp.Subtract(System.Convert.ToDateTime(dtmShTotalWorkingHrs.ToString("yyyy-MM-dd") + " " + strShiftSecndTm));
                                            }
                                            anAttendance = tsSecondHalfDiff.TotalMinutes > 0 ? "Present" : "Absent";
                                        }
                                        else
                                        {
                                            dtTemp = System.Convert.ToDateTime(resultOutDate);
                                            tsSecondHalfDiff = dtTemp.Subtract(System.Convert.ToDateTime(dtmShTotalWorkingHrs.ToString("yyyy-MM-dd") + " " + strShiftSecndTm));
                                            anAttendance = tsSecondHalfDiff.TotalMinutes > 0 ? "Present" : "Absent";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Shift -1 makes both halves Weekly Off, and a holiday then
                                // overrides that.
                                fnAttendance = "Weekly Off";
                                anAttendance = "Weekly Off";
                                attendance = "Weekly Off";
                            }
                            // Holiday takes precedence over Weekly Off and over the punch-based
                            // halves; only leave rows below can still change a half.
                            if (strIsHoliday == "Y")
                            {
                                fnAttendance = "Holiday";
                                anAttendance = "Holiday";
                                attendance = "Holiday";
                            }
                            // The leave type is looked up from the first leave row, while
                            // strLeaveCategory and strLeaveDay still hold the values from the last
                            // row of the loop.
                            if (dtableLeaveDetails.Rows.Count > 0 && strLeaveCategory != string.Empty)
                            {
                                if (strLeaveCategory == "Leave")
                                {
                                    if (dtableLeaveDetails.Rows[0]["LeaveType_id"] != DBNull.Value)
                                    {
                                        if (int.Parse(dtableLeaveDetails.Rows[0]["LeaveType_id"].ToString()) > 0)
                                        {
                                            strLeaveType = GetLeaveType(int.Parse(dtableLeaveDetails.Rows[0]["LeaveType_id"].ToString()));
                                            if (strLeaveType != string.Empty)
                                            {
                                                // A full-day leave only sets the count to 1 and
                                                // keeps the halves it already has; a half-day leave
                                                // sets its half and a count of 0.5.
                                                switch (strLeaveDay)
                                                {
                                                    case "Full Day":
                                                        dblTotalDaysResult = 1;
                                                        break;
                                                    case "First Session":
                                                        fnAttendance = strLeaveType;
                                                        dblTotalDaysResult = 0.5;
                                                        break;
                                                    case "Second Session":
                                                        anAttendance = strLeaveType;
                                                        dblTotalDaysResult = 0.5;
                                                        break;
                                                }
                                                attendance = strLeaveType;
                                            }
                                        }
                                        else
                                        {
                                            if (strLeaveDay == "Full Day")
                                            {
                                                dblTotalDaysResult = 1;
                                            }
                                            attendance = System.Convert.ToString(dtableLeaveDetails.Rows[0]["Type"]);
                                        }
                                    }
                                }
                                else
                                {
                                    attendance = strLeaveCategory;
                                    switch (strLeaveDay)
                                    {
                                        case "Full Day":
                                            dblTotalDaysResult = 1;
                                            break;
                                        case "First Session":
                                            fnAttendance = strLeaveCategory;
                                            dblTotalDaysResult = 0.5;
                                            break;
                                        case "Second Session":
                                            anAttendance = strLeaveCategory;
                                            dblTotalDaysResult = 0.5;
                                            break;
                                    }
                                }
                            }

                            TimeSpan tsEarlyEntryHrs = new TimeSpan();
                            TimeSpan tsLateExitHrs = new TimeSpan();
                            // Early entry is measured against the scheduled start, as in the full
                            // path.
                            if (strInTime != "" && intShiftID != -1 && strIsHoliday != "Y" && strLeaveDay != "Full Day" && System.DateTime.Parse(strShiftStartingTime) > System.DateTime.Parse(strInTime))
                            {
                                dtTemp = System.DateTime.Parse(strShiftStartingTime);
                                tsEarlyEntryHrs = dtTemp.Subtract(System.DateTime.Parse(strInTime));
                                dblEarlyEntryMins = double.Parse(System.Convert.ToString(tsEarlyEntryHrs.TotalMinutes));
                                strEarlyIn = GetTotalHours(tsEarlyEntryHrs);
                            }
                            // Late exit here is measured against the scheduled shift end, not an
                            // effective end.
                            if (strOutTime != "" && intShiftID != -1 && strIsHoliday != "Y" && strLeaveDay != "Full Day" && System.DateTime.Parse(strShiftEndingTime) < System.DateTime.Parse(strOutTime))
                            {
                                dtTemp = System.DateTime.Parse(strOutTime);
                                tsLateExitHrs = dtTemp.Subtract(System.DateTime.Parse(strShiftEndingTime));
                                dblLateExitMins = double.Parse(System.Convert.ToString(tsLateExitHrs.TotalMinutes));
                                strLateOut = GetTotalHours(tsLateExitHrs);
                            }
                            // Any punch resets bonus leave for a BL status and clears Status.
                            if (strInTime != string.Empty || strOutTime != string.Empty)
                            {
                                if (inStatus == "BL")
                                {
                                    ResetBonusLeave(inEmployee_Code_Id, dtmShTotalWorkingHrs);
                                }
                                strUpdateQry += ",Status = NULL";
                            }
                            // Straight shifts with a punch are Present for both halves; unlike the
                            // full path, no holiday or off-day check applies here.
                            if (IsStraighShiftBool)
                            {
                                if (strInTime != "" || strOutTime != "")
                                {
                                    fnAttendance = "Present";
                                    anAttendance = "Present";
                                }
                            }
                            // Half codes are written with single quotes doubled.
                            strUpdateQry = strUpdateQry + " ,FNAttendanceCode=N'" + fnAttendance.Replace("'", "''") + "' ,ANAttendanceCode=N'" + anAttendance.Replace("'", "''") + "'";

                            if (intShiftID != -1 && strIsHoliday != "Y")
                            {
                                if (strInTime != "")
                                {
                                    if (System.DateTime.Parse(strShiftStartingTime) > System.DateTime.Parse(strInTime))
                                    {
                                        strUpdateQry += ",EarlyEntry = 1";
                                        strUpdateQry = strUpdateQry + ",EarlyInmins = " + (dblEarlyEntryMins > 0 ? dblEarlyEntryMins : 0);
                                        strUpdateQry = strUpdateQry + ",EarlyInHrs = '" + strEarlyIn + "'";
                                    }
                                    else
                                    {
                                        strUpdateQry += ",EarlyEntry = 0";
                                        strUpdateQry += ",EarlyInmins = 0";
                                        strUpdateQry += ",EarlyInHrs = '00:00'";
                                    }
                                }
                                else
                                {
                                    // Without an in punch only the flag is written; the
                                    // early-entry minutes and hours columns are left as they are.
                                    strUpdateQry += ",EarlyEntry = 0";
                                }
                                // Without an out punch the late-exit columns are not touched.
                                if (strOutTime != "")
                                {
                                    if (System.DateTime.Parse(strShiftEndingTime) < System.DateTime.Parse(strOutTime))
                                    {
                                        strUpdateQry += ",LateExit = 1";
                                        strUpdateQry = strUpdateQry + ",lateExitMins =" + (dblLateExitMins > 0 ? dblLateExitMins : 0);
                                        strUpdateQry = strUpdateQry + ",LateExitHours = '" + strLateOut + "'";
                                    }
                                    else
                                    {
                                        strUpdateQry += ",LateExit = 0";
                                        strUpdateQry += ",lateExitMins = 0";
                                        strUpdateQry += ",LateExitHours = '00:00'";
                                    }
                                }
                                // Shift start and end are written in "hh:mm tt" form from the
                                // strings built at the top of this branch.
                                if (strShStartAM != "")
                                {
                                    strUpdateQry = strUpdateQry + ",Shift_StartTime = '" + System.DateTime.Parse(strShStartAM).ToString("hh:mm tt") + "'";
                                }
                                if (strShEndAM != "")
                                {
                                    strUpdateQry = strUpdateQry + ",Shift_EndTime = '" + System.DateTime.Parse(strShEndAM).ToString("hh:mm tt") + "'";
                                }
                            }
                            else
                            {
                                // Off days and holidays clear both flags and the shift times.
                                strUpdateQry += ",LateExit = 0,EarlyEntry = 0";
                                strUpdateQry += ",Shift_StartTime = NULL";
                                strUpdateQry += ",Shift_EndTime = NULL";
                            }
                            // Break, lunch and worked minutes are zeroed and HrsWork is set to
                            // NULL, since a single punch gives no span.
                            strUpdateQry += ",BreakHrs = '00:00'";
                            strUpdateQry += ",LunchHrs = '00:00'";
                            strUpdateQry += ",HoursWorkInMins = '0'";
                            strUpdateQry += ",BreakHrsInMins = '0'";
                            strUpdateQry += ",LunchHrsInMins = '0'";
                            strUpdateQry = strUpdateQry + ",YearSettingId = '" + intActiveSettingId.ToString() + "'";
                            // ProcessFlag = 1 marks the row as processed, as in the full path.
                            strUpdateQry = strUpdateQry + ",HrsWork = NULL,TotalDays = " + (dblTotalDaysResult > 0 ? dblTotalDaysResult : 0) + ",ProcessFlag = 1 WHERE Process_Rec_ID = " + inProcess_Rec_ID.ToString();
                            if (strUpdateQry != string.Empty)
                            {
                                OleDbParameter prmUpdateQuery = new OleDbParameter("@UpdateQuery", strUpdateQry);
                                OleDbParameter[] prmarraySP = { prmUpdateQuery };
                                objDatafunction.SP_Execute(prmarraySP, "Proc_Ta_UpdateProcessedDataForService");
                            }
                        }
                        catch (Exception Ex)
                        {
                            WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData2); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + Ex.ToString());
                            return;
                        }
                    }
                    // When the first package ID is 155, an extra attendance update also receives
                    // the final halves, punch times and shift id.
                    if (strPackageID != null && strPackageID.Length > 0 && Convert.ToString(strPackageID[0]) != "" && Convert.ToString(strPackageID[0]) == "155")
                    {
                        UpdateAttendance_NordaNix(inEmployee_Code_Id, dtmShTotalWorkingHrs, 4, fnAttendance, anAttendance, strInTime, strOutTime, intShiftID);
                    }
                    // UpdateAttendanceLateIn runs after either punch path for the employee, date
                    // and company.
                    UpdateAttendanceLateIn(inEmployee_Code_Id, dtmShTotalWorkingHrs, gintCompanyId);
                }
                else
                {
                    // No punches: the day type, leave, shift and expected-hours context gathered
                    // so far is handed over so that this call writes the row.
                    UpdateAttendance_PunchesNotAvailed(inProcess_Rec_ID, inEmployee_Id, inEmployee_Code_Id, inDate, blnVerifySecondHalf, intActiveSettingId, intShiftID, dtmShTotalWorkingHrs, dtableShiftDetails, shiftEndingDateTime, shedule_clockDate, iPerWeekOff, intCheckHoliday, dtableLeaveDetails, 0, 0, strLeaveCode, strLeaveCategory);
                    if (strPackageID != null && strPackageID.Length > 0 && Convert.ToString(strPackageID[0]) != "" && Convert.ToString(strPackageID[0]) == "155")
                    {
                        UpdateAttendance_NordaNix(inEmployee_Code_Id, dtmShTotalWorkingHrs, 4, fnAttendance, anAttendance, strInTime, strOutTime, intShiftID);
                    }
                }
                // Runs after every path that did not return early from an inner handler.
                UpdateAttendanceAsAbsentOnOffAndHolidayDates(inEmployee_Code_Id, dtmShTotalWorkingHrs, gintCompanyId);
            }
            catch (Exception ex)
            {
                // The outer handler strips single quotes from the message, records it against the
                // process record through Proc_Ta_SkipErroredDataForService, and then logs the full
                // exception.
                string msgString = ex.Message.Replace("'", "");
                OleDbParameter prmProcessRecId = new OleDbParameter("@Process_Rec_ID", inProcess_Rec_ID);
                OleDbParameter prmErrorMessage = new OleDbParameter("@errorMessage", msgString);

                OleDbParameter[] prmarraySP = { prmProcessRecId, prmErrorMessage };
                objDatafunction.SP_Execute(prmarraySP, "Proc_Ta_SkipErroredDataForService");
                WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(); ProcessRecID : " + inProcess_Rec_ID.ToString() + "; EmployeeId : " + inEmployee_Id.ToString() + "; Date : " + inDate + "; Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// Doubles each single quote so that text can sit inside an N'...' literal; a'b becomes
        /// a''b, and null becomes an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
