/*
 * Attendance calculations of the data-processing service: shift break minutes, late entry, leave
 * sessions, on-duty and physical work minutes, overtime rounding, and the final UPDATE of a
 * processed-data row for absent or off days. Lookups go through objDatafunction's stored
 * procedures or SQL text. Most methods catch their own errors, log them with WriteErrorToEventLog
 * and return a fallback such as 0, an empty string or the input value. State is shared through
 * service fields. CalculateLateEntry clears strLeaveDay and refills it through CheckLeave, and
 * UpdateAttendance_Absent reads whatever the last such call left. GetLevelId and GetCompanyId also
 * leave their results in gstrCompanyId and gintCompanyId.
 */
using System;
using System.Data;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.Net.Mail;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        #region Update Functions for db level
        /// <summary>
        /// Builds one UPDATE statement for the TA_Tbl_ProcessedData row with the given
        /// Process_Rec_ID and hands the whole text to Proc_Ta_UpdateProcessedDataForService as its
        /// single parameter. strLeaveCode and strFNAttendanceCode must not be null, since Replace
        /// is called on them directly, while a null strANAttendanceCode is written as empty.
        /// </summary>
        private void UpdateAttendance_Absent(string gstrAttendance, int intShiftId, double dblTotalDays, string strLeaveCode, string strFNAttendanceCode, string strANAttendanceCode, string strFirstInDateTime, string strLastOutDateTime, bool isTempWeekday, string strWorkHrs, DateTime dtmWorkHrs, string strActualShiftStartTime, string strShift_EndTime, int intYearSettingId, int inProcess_Rec_ID, int EarlyEntryCalc, int lateExitCalc)
        {


            string sqlStr = "UPDATE TA_Tbl_ProcessedData ";
            sqlStr += " SET Shift_Id = " + intShiftId + ",TotalDays = " + dblTotalDays + ",LeaveCode = '" + strLeaveCode.Replace("'", "''") + "',ProcessFlag = 1,HrsWork = NULL,Status = NULL,";

            // An empty attendance label falls back to 'Absent'; the session codes are written the
            // same way in both branches.
            if (gstrAttendance == string.Empty)
            {
                sqlStr += "Attendance =N'Absent',";
                sqlStr += " FNAttendanceCode=N'" + strFNAttendanceCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + (strANAttendanceCode ?? string.Empty).Replace("'", "''") + "',";
            }
            else
            {
                sqlStr += "Attendance =N'" + gstrAttendance.Replace("'", "''") + "',";
                sqlStr += " FNAttendanceCode=N'" + strFNAttendanceCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + (strANAttendanceCode ?? string.Empty).Replace("'", "''") + "',";
            }
            // With no first punch, the in time and late-in values are reset to zero and the in
            // punch and date are cleared.
            if (strFirstInDateTime == string.Empty)
            {
                sqlStr += "InTime = '00:00',LateIn='00:00',LateInMins=0,";

                sqlStr += "Inpunch=NULL,";
                sqlStr += "Indate=NULL,";

            }

            // With no last punch, every out-side value is reset, including extra hours and all
            // overtime columns, since overtime cannot exist without an out punch.
            if (strLastOutDateTime == string.Empty)
            {
                sqlStr += "OutTime = '00:00',EarlyOut='00:00',EarlyOutMins=0,HrsExtra='00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT='00:00',OffOT='00:00',HolOT='00:00',";

                sqlStr += "Outdate=NULL,";
                sqlStr += "Outpunch=NULL,";
            }


            // WorkHrs and the shift times are only written for a real shift id; an id of 0 or less
            // sets all three to NULL.
            if (intShiftId > 0)
            {
                string strHrs = string.Empty, strMins = string.Empty;
                // strLeaveDay is a service field filled by CalculateLateEntry or CheckLeave, so a
                // full-day leave recorded there zeroes the work hours here.
                if (strLeaveDay == "Full Day")
                {
                    sqlStr += "WorkHrs = '00:00'";
                }
                else
                {
                    if (isTempWeekday)
                    {
                        sqlStr += "WorkHrs = '" + strWorkHrs + "'"; ;
                    }
                    else
                    {
                        // Pads the hour and the minute to two digits, for example 8 hours 5
                        // minutes gives "08:05".
                        strHrs = dtmWorkHrs.Hour.ToString().Length > 1 ? dtmWorkHrs.Hour.ToString() : "0" + dtmWorkHrs.Hour.ToString();
                        strMins = dtmWorkHrs.Minute.ToString().Length > 1 ? dtmWorkHrs.Minute.ToString() : "0" + dtmWorkHrs.Minute.ToString();
                        sqlStr += "WorkHrs = '" + strHrs + ":" + strMins + "'";
                    }
                }
                if (strActualShiftStartTime != "")
                {
                    // Reformats to a 12-hour clock, for example "14:30" becomes "02:30 PM".
                    sqlStr += ",Shift_StartTime = '" + DateTime.Parse(strActualShiftStartTime).ToString("hh:mm tt") + "'";
                }
                if (strShift_EndTime != "")
                {
                    sqlStr += ",Shift_EndTime = '" + DateTime.Parse(strShift_EndTime).ToString("hh:mm tt") + "'";
                }
            }
            else
            {
                sqlStr += "WorkHrs = NULL";
                sqlStr += ",Shift_StartTime = Null";
                sqlStr += ",Shift_EndTime = Null";
            }

            // Only a value of exactly 1 is kept; any other flag value is stored as 0.
            sqlStr += ",EarlyEntry =" + ((EarlyEntryCalc == 1) ? EarlyEntryCalc : 0);
            sqlStr += ",LateExit = " + ((lateExitCalc == 1) ? lateExitCalc : 0);

            // All break, lunch and shortfall totals are zeroed because an absent or off day has no
            // worked time.
            sqlStr += ",HrsLess = '00:00'";
            sqlStr += ",BreakHrs = '00:00'";
            sqlStr += ",LunchHrs = '00:00'";
            sqlStr += ",HoursWorkInMins = '0'";
            sqlStr += ",BreakHrsInMins = '0'";
            sqlStr += ",LunchHrsInMins = '0'";

            sqlStr += ",YearSettingId = '" + intYearSettingId + "'";

            sqlStr += " WHERE Process_Rec_ID = " + inProcess_Rec_ID;
            if (sqlStr != string.Empty)
            {
                OleDbParameter UpdateQuery = new OleDbParameter("@UpdateQuery", sqlStr);
                OleDbParameter[] objUpdate = { UpdateQuery };
                objDatafunction.SP_Execute(objUpdate, "Proc_Ta_UpdateProcessedDataForService");
            }
        }

        /// <summary>
        /// Each of these three helpers gives the day-level label and both session codes the same
        /// value: Absent, Holiday or Weekly Off.
        /// </summary>
        private static void GetAbsentAttendanceDetails(out string gstrAttendance, out string strFNAttendanceCode, out string strANAttendanceCode)
        {
            gstrAttendance = "Absent";
            strFNAttendanceCode = "Absent";
            strANAttendanceCode = "Absent";
        }

        private static void GetHolidayAttendanceStatus(out string gstrAttendance, out string strFNAttendanceCode, out string strANAttendanceCode)
        {
            gstrAttendance = "Holiday";
            strANAttendanceCode = "Holiday";
            strFNAttendanceCode = "Holiday";
        }

        private static void GetWeeklyOffAttendanceStatus(out string gstrAttendance, out string strFNAttendanceCode, out string strANAttendanceCode)
        {
            gstrAttendance = "Weekly Off";
            strANAttendanceCode = "Weekly Off";
            strFNAttendanceCode = "Weekly Off";
        }

        #endregion
        #region Get Functions
        /// <summary>
        /// Formats a duration as total hours and minutes, with days folded into hours. For example,
        /// 1 day 2 h 5 min converts to "1.02:05:00"; that splits into two parts, so 24 + 2 gives
        /// "26:05". Seconds are dropped.
        /// </summary>
        public string GetTotalHours(TimeSpan tsDayHoursMins)
        {
            char chrDelimiter = '.';
            string strTotalHours = string.Empty;
            string[] ArrHr = Convert.ToString(tsDayHoursMins).Split(chrDelimiter);
            int intDays = 0;
            // A '.' also appears when the span has fractional seconds but no days; in that case
            // Days is 0, so the result is unchanged.
            if (ArrHr.Length > 1)
            {
                intDays = tsDayHoursMins.Days;
                intDays = intDays * 24;
            }

            intDays = intDays + tsDayHoursMins.Hours;

            strTotalHours = intDays.ToString("00") + ":" + tsDayHoursMins.Minutes.ToString("00");
            return strTotalHours;
        }

        /// <summary>
        /// Looks up the shift for the date; while GetShiftId returns -1, it recurses one day
        /// earlier, so the result comes from the nearest earlier day that has a shift.
        /// </summary>
        public int GetWeeklyOffShiftId(int inEmployeeId, string inClk_Date, string inEmployee_Code_Id)
        {
            int intReturnShiftId = 0;
            intReturnShiftId = GetShiftId(inEmployeeId, DateTime.Parse(inClk_Date), inEmployee_Code_Id);
            if (intReturnShiftId == -1)
            {
                intReturnShiftId = GetWeeklyOffShiftId(inEmployeeId, DateTime.Parse(inClk_Date).AddDays(-1).ToString("yyyy-MM-dd"), inEmployee_Code_Id);
            }

            return intReturnShiftId;
        }

        /// <summary>
        /// Returns the total break minutes of the shift found by GetWeeklyOffShiftId. Any failure
        /// is logged and 0 is returned.
        /// </summary>
        public double GetWeeklyOffBreakMins(int inEmployeeId, string inClk_Date, string inEmployee_Code_Id)
        {
            double dbBreakMins = 0;
            try
            {
                int iShiftId = 0;
                bool Is24HrsShift = false;

                DataTable dtData = new DataTable();

                string strShiftStartTime = string.Empty, strShiftEndTime = string.Empty;
                string strFirstBreakStartTime = "00:00", strFirstBreakEndTime = "00:00";
                string strSecondBreakStartTime = "00:00", strSecondBreakEndTime = "00:00";
                string strThirdBreakStartTime = "00:00", strThirdBreakEndTime = "00:00";

                iShiftId = GetWeeklyOffShiftId(inEmployeeId, inClk_Date, inEmployee_Code_Id);
                dtData = GettingShiftDetailsUsingShiftId(iShiftId);
                // Missing or empty columns keep their defaults: "" for the shift times and "00:00"
                // for the breaks. CalculateTotalBreakHours skips a break that is still "00:00".
                if (dtData.Rows.Count > 0)
                {
                    if ((dtData.Rows[0]["Shift_StartTime"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_StartTime"]) != string.Empty))
                    {
                        strShiftStartTime = Convert.ToString(dtData.Rows[0]["Shift_StartTime"]);
                    }
                    if ((dtData.Rows[0]["Shift_EndTime"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_EndTime"]) != string.Empty))
                    {
                        strShiftEndTime = Convert.ToString(dtData.Rows[0]["Shift_EndTime"]);
                    }
                    if ((dtData.Rows[0]["Shift_BreakStartTime1"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_BreakStartTime1"]) != string.Empty))
                    {
                        strFirstBreakStartTime = Convert.ToString(dtData.Rows[0]["Shift_BreakStartTime1"]);
                    }
                    if ((dtData.Rows[0]["Shift_BreakEndTime1"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_BreakEndTime1"]) != string.Empty))
                    {
                        strFirstBreakEndTime = Convert.ToString(dtData.Rows[0]["Shift_BreakEndTime1"]);
                    }
                    if ((dtData.Rows[0]["Shift_BreakStartTime2"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_BreakStartTime2"]) != string.Empty))
                    {
                        strSecondBreakStartTime = Convert.ToString(dtData.Rows[0]["Shift_BreakStartTime2"]);
                    }
                    if ((dtData.Rows[0]["Shift_BreakEndTime2"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_BreakEndTime2"]) != string.Empty))
                    {
                        strSecondBreakEndTime = Convert.ToString(dtData.Rows[0]["Shift_BreakEndTime2"]);
                    }
                    if ((dtData.Rows[0]["Shift_BreakStartTime3"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_BreakStartTime3"]) != string.Empty))
                    {
                        strThirdBreakStartTime = Convert.ToString(dtData.Rows[0]["Shift_BreakStartTime3"]);
                    }
                    if ((dtData.Rows[0]["Shift_BreakEndTime3"] != DBNull.Value) && (Convert.ToString(dtData.Rows[0]["Shift_BreakEndTime3"]) != string.Empty))
                    {
                        strThirdBreakEndTime = Convert.ToString(dtData.Rows[0]["Shift_BreakEndTime3"]);
                    }
                    if ((dtData.Rows[0]["24HrsShift"] != DBNull.Value) && (dtData.Rows[0]["24HrsShift"].ToString() != string.Empty))
                    {
                        Is24HrsShift = Convert.ToBoolean(dtData.Rows[0]["24HrsShift"]);
                    }
                }
                bool isPMAMShift = false;
                DateTime dtmShiftStartTime = new DateTime(), dtmShiftEndTime = new DateTime();
                // An empty shift time parses as midnight of inClk_Date.
                dtmShiftStartTime = DateTime.Parse(inClk_Date + " " + strShiftStartTime);
                dtmShiftEndTime = DateTime.Parse(inClk_Date + " " + strShiftEndTime);

                string strShiftStartTime1 = dtmShiftStartTime.ToString("hh:mm:ss tt");
                string strShiftEndTime1 = dtmShiftEndTime.ToString("hh:mm:ss tt");

                // In the "hh:mm:ss tt" form, characters 9–10 are the AM/PM designator. A shift
                // that starts PM and ends AM crosses midnight, for example 10 PM to 6 AM, so its
                // end moves to the next day.
                if (strShiftStartTime1.Substring(9, 2) == "PM" && strShiftEndTime1.Substring(9, 2) == "AM")
                {
                    isPMAMShift = true;
                    dtmShiftEndTime = dtmShiftEndTime.AddDays(1);
                }

                if (Is24HrsShift)
                {
                    dtmShiftEndTime = dtmShiftEndTime.AddDays(1);
                }

                dbBreakMins = CalculateTotalBreakHours(inClk_Date, isPMAMShift, strFirstBreakStartTime, strFirstBreakEndTime,
                                                   strSecondBreakStartTime, strSecondBreakEndTime, strThirdBreakStartTime, strThirdBreakEndTime);
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetWeeklyOffBreakMins; EmployeeId : " + inEmployeeId + "; Date : " + inClk_Date + "; Error : " + ex.ToString());
            }
            return (dbBreakMins);
        }
        /// <summary>
        /// Sums the minutes of up to three breaks; a break counts only when both of its times are
        /// present and neither is "00:00". If a later break throws, the minutes already added are
        /// still returned after logging.
        /// </summary>
        private double CalculateTotalBreakHours(string inDate, bool inIsPMAM, string inFirstBreakStartTime, string inFirstBreakEndTime,
                                                    string inSecondBreakStartTime, string inSecondBreakEndTime, string inThirdBreakStartTime, string inThirdBreakEndTime)
        {
            double dbTotalBreakMins = 0;
            try
            {
                TimeSpan tsBreak;
                TimeSpan tsBreak1;
                TimeSpan tsBreak2;

                if (inFirstBreakStartTime != "" && inFirstBreakEndTime != "" && inFirstBreakStartTime != "00:00" && inFirstBreakEndTime != "00:00")
                {
                    DateTime dtmBreakStart = new DateTime();
                    DateTime dtmBreakEnd = new DateTime();

                    dtmBreakStart = DateTime.Parse(inDate + " " + inFirstBreakStartTime);
                    dtmBreakEnd = DateTime.Parse(inDate + " " + inFirstBreakEndTime);

                    // For a shift that crosses midnight, break times are expected in "hh:mm AM"
                    // form, with the designator at characters 6–7. An AM time moves to the next
                    // day: a break from "11:30 PM" to "12:30 AM" then gives 60 minutes and not
                    // −1380.
                    if (inIsPMAM)
                    {
                        if (inFirstBreakStartTime.Substring(6, 2) == "AM")
                            dtmBreakStart = dtmBreakStart.AddDays(1);

                        if (inFirstBreakEndTime.Substring(6, 2) == "AM")
                            dtmBreakEnd = dtmBreakEnd.AddDays(1);
                    }

                    tsBreak = dtmBreakEnd.Subtract(dtmBreakStart);
                    dbTotalBreakMins += tsBreak.TotalMinutes;
                }

                if (inSecondBreakStartTime != "" && inSecondBreakEndTime != "" && inSecondBreakStartTime != "00:00" && inSecondBreakEndTime != "00:00")
                {
                    DateTime dtmBreakStart1 = new DateTime();
                    DateTime dtmBreakEnd1 = new DateTime();
                    dtmBreakStart1 = DateTime.Parse(inDate + " " + inSecondBreakStartTime);
                    dtmBreakEnd1 = DateTime.Parse(inDate + " " + inSecondBreakEndTime);

                    if (inIsPMAM)
                    {
                        if (inSecondBreakStartTime.Substring(6, 2) == "AM")
                            dtmBreakStart1 = dtmBreakStart1.AddDays(1);

                        if (inSecondBreakEndTime.Substring(6, 2) == "AM")
                            dtmBreakEnd1 = dtmBreakEnd1.AddDays(1);
                    }

                    tsBreak1 = dtmBreakEnd1.Subtract(dtmBreakStart1);
                    dbTotalBreakMins += tsBreak1.TotalMinutes;
                }
                if (inThirdBreakStartTime != "" && inThirdBreakEndTime != "" && inThirdBreakStartTime != "00:00" && inThirdBreakEndTime != "00:00")
                {
                    DateTime dtmBreakStart2 = new DateTime();
                    DateTime dtmBreakEnd2 = new DateTime();
                    dtmBreakStart2 = DateTime.Parse(inDate + " " + inThirdBreakStartTime);
                    dtmBreakEnd2 = DateTime.Parse(inDate + " " + inThirdBreakEndTime);

                    if (inIsPMAM)
                    {
                        if (inThirdBreakStartTime.Substring(6, 2) == "AM")
                            dtmBreakStart2 = dtmBreakStart2.AddDays(1);

                        if (inThirdBreakEndTime.Substring(6, 2) == "AM")
                            dtmBreakEnd2 = dtmBreakEnd2.AddDays(1);
                    }

                    tsBreak2 = dtmBreakEnd2.Subtract(dtmBreakStart2);
                    dbTotalBreakMins += tsBreak2.TotalMinutes;
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculateTotalBreakHours; Date : " + inDate + "; Error : " + ex.ToString());
            }
            return (dbTotalBreakMins);
        }

        /// <summary>
        /// Asks Proc_Ta_GettingOTRoundOffValuesForService for the rounded overtime. The parameters
        /// bind in the order shift setting, minutes, flag. With no row or on failure, the unrounded
        /// inOvertimeMins is returned.
        /// </summary>
        private double OverTimeRoundOff(double inOvertimeMins, long inShiftSettingId, string inIsOTRoundOff)
        {
            DataTable dtData = new DataTable();
            try
            {

                OleDbParameter parinShiftSettingId = new OleDbParameter("@inShiftSettingId", inShiftSettingId);
                OleDbParameter parinOvertimeMins = new OleDbParameter("@inOvertimeMins", inOvertimeMins);
                OleDbParameter parinIsOTRoundOff = new OleDbParameter("@inIsOTRoundOff", inIsOTRoundOff);
                OleDbParameter[] objSelParam1 = { parinShiftSettingId, parinOvertimeMins, parinIsOTRoundOff };

                dtData = objDatafunction.SelectDatas(objSelParam1, "Proc_Ta_GettingOTRoundOffValuesForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:Proc_Ta_GettingOTRoundOffValuesForService(" + inShiftSettingId + "," + inOvertimeMins + "," + inIsOTRoundOff + "); Error : " + ex.ToString());
            }
            return (dtData.Rows.Count > 0 ? Convert.ToDouble(dtData.Rows[0]["RoundedOff"]) : inOvertimeMins);
        }

        /// <summary>
        /// A flag of 1 always allows flexible hours. A flag of 2 defers to the employee-wise
        /// setting, which must be exactly "True"; every other flag or text gives false.
        /// </summary>
        public bool AllowFlexibleHours(int inFlexibleFlag, string IsEmployeewiseFlexiHours)
        {
            if (inFlexibleFlag == 1)
            {
                return true;
            }
            else if (inFlexibleFlag == 2)
            {
                if (IsEmployeewiseFlexiHours == "True")
                {
                    return true;
                }
                else if (IsEmployeewiseFlexiHours == "False")
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the minutes from Proc_TA_CalculatePhysicalWorkHoursForService (first column of the
        /// first row) to the on-duty minutes. The on-duty part is still added when the procedure
        /// call fails and its part stays 0.
        /// </summary>
        public double CalculatePhysicalWorkHours(string inSwipeCardNo, string Date)
        {
            DataTable dtData = new DataTable();

            double minWorked = 0;
            try
            {
                OleDbParameter parinSwipeCardNo = new OleDbParameter("@inSwipeCardNo", inSwipeCardNo);
                OleDbParameter parDate = new OleDbParameter("@Date", Date);
                OleDbParameter[] objSelParam2 = { parinSwipeCardNo, parDate };
                dtData = objDatafunction.SelectDatas(objSelParam2, "Proc_TA_CalculatePhysicalWorkHoursForService");
                if (dtData.Rows.Count > 0)
                {
                    minWorked = Convert.ToDouble(dtData.Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculatePhysicalWorkHours; SwipeCardNo : " + inSwipeCardNo + "; Date : " + Date + "; Error : " + ex.Message);
            }

            double inOnDutyHours = CalculateOnDutyWorkHours(inSwipeCardNo, Date);
            return (minWorked + inOnDutyHours);
        }

        /// <summary>
        /// Sums on-duty minutes for one card and date from the clock rows in clk_id order. For each
        /// row after the first whose in punch is "Out Duty", it adds the gap since the previous
        /// row's out punch when that punch is "In Duty". For example, an out at 10:00 and the next
        /// in at 12:30 give 150.
        /// </summary>
        public double CalculateOnDutyWorkHours(string inSwipeCardNo, string Date)
        {
            DataTable dtData = new DataTable();
            string strSelectQry = string.Empty;
            double minWorked = 0;

            try
            {
                strSelectQry = "SELECT Clk_InDate,Clk_InTime,Clk_OutDate,Clk_OutTime,Clk_InPunchType, clk_outpunchtype FROM TA_Tbl_ClockDetails"
                                + " WHERE Clk_EmpId = '" + (inSwipeCardNo ?? string.Empty).Replace("'", "''") + "' AND Clk_Date = '" + (Date ?? string.Empty).Replace("'", "''") + "' AND IsVoid = 0"
                                + " order by clk_id";

                dtData = objDatafunction.ExeQuery(strSelectQry, "TA_Tbl_ClockDetails");
                if (dtData.Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < dtData.Rows.Count; iRow++)
                    {
                        // The iRow != 0 test comes before every access to row iRow - 1, so the
                        // short-circuit keeps the first row from reading index -1.
                        if (dtData.Rows[iRow]["Clk_InDate"] != DBNull.Value && dtData.Rows[iRow]["Clk_InTime"] != DBNull.Value &&
                           dtData.Rows[iRow]["Clk_InDate"].ToString() != string.Empty && dtData.Rows[iRow]["Clk_InTime"].ToString() != string.Empty &&
                            dtData.Rows[iRow]["Clk_InPunchType"].ToString() != string.Empty && dtData.Rows[iRow]["Clk_InPunchType"].ToString() == "Out Duty" &&
                            iRow != 0 && dtData.Rows[iRow - 1]["Clk_OutDate"] != DBNull.Value && dtData.Rows[iRow - 1]["Clk_OutTime"] != DBNull.Value && dtData.Rows[iRow - 1]["Clk_OutPunchType"].ToString() == "In Duty" && dtData.Rows[iRow - 1]["Clk_OutDate"].ToString() != string.Empty && dtData.Rows[iRow - 1]["Clk_OutTime"].ToString() != string.Empty)
                        {
                            // Each date and time pair is rebuilt at minute precision through
                            // ToShortTimeString, so any seconds are dropped before subtracting.
                            string sOutStr = DateTime.Parse(dtData.Rows[iRow]["Clk_InDate"].ToString()).ToString("yyyy-MM-dd") + " " + DateTime.Parse(dtData.Rows[iRow]["Clk_InTime"].ToString()).ToShortTimeString();
                            string sInStr = DateTime.Parse(dtData.Rows[iRow - 1]["Clk_OutDate"].ToString()).ToString("yyyy-MM-dd") + " " + DateTime.Parse(dtData.Rows[iRow - 1]["Clk_OutTime"].ToString()).ToShortTimeString();

                            DateTime dtmOut = DateTime.Parse(sOutStr);
                            DateTime dtmIn = DateTime.Parse(sInStr);

                            minWorked = minWorked + double.Parse(dtmOut.Subtract(dtmIn).TotalMinutes.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculateOnDutyWorkHours; SwipeCardNo : " + inSwipeCardNo + "; Date : " + Date + "; Error : " + ex.Message);
            }
            return (minWorked);
        }

        /// <summary>
        /// Expected minutes for the day: a "First Session" leave keeps only the second half, a
        /// "Second Session" leave keeps only the first half, and a "Full Day" leave keeps none.
        /// Permission minutes are then subtracted. For example, 240 + 240 with a first-session
        /// leave and 30 permission minutes gives 210, and a full-day leave with permission gives a
        /// negative result.
        /// </summary>
        public double CalculateSupposedToWorkHours(TimeSpan ShiftWorkHrs,
                                                    double inFirstHalfMins, double inSecondHalfMins, string LeaveDay, double permissionMints)
        {

            double minWorked = 0;
            minWorked = inFirstHalfMins + inSecondHalfMins;

            switch (LeaveDay)
            {
                case "First Session":
                    minWorked = inSecondHalfMins;
                    break;
                case "Second Session":
                    minWorked = inFirstHalfMins;
                    break;
                case "Full Day":
                    minWorked = 0;
                    break;
                default:
                    minWorked = inFirstHalfMins + inSecondHalfMins;
                    break;
            }
            return (minWorked - permissionMints);
        }

        /// <summary>
        /// Returns the time from the effective shift start to the first punch, but only when the
        /// punch is later than that start plus the grace time; otherwise it returns zero. As a side
        /// effect it refills strLeaveDay and the permission window fields.
        /// </summary>
        public TimeSpan CalculateLateEntry(string inEmployeeCodeId, System.DateTime dtmDate, string inActualShfInTime,
                                            string inShftGraceInTime, string inSecondHalfStartTime,
                                            TimeSpan tsFirstInTime, System.DateTime dtmFirstInDateTime, string strDate)
        {
            TimeSpan tsLateEntry = new TimeSpan();
            try
            {
                // Clearing strLeaveDay first matters because CheckLeave builds on the field's
                // current value.
                strLeaveDay = string.Empty;
                string strLateEntry = string.Empty; DataTable dtData = new DataTable();
                TimeSpan tsShiftInTime;
                TimeSpan tsGraceInTime;
                DateTime dtmShiftInDateTime;
                DateTime dtmGraceInDateTime;
                try
                {
                    dtData = CheckPermissionAppliedorNot(inEmployeeCodeId, dtmDate);
                    if (dtData.Rows.Count > 0)
                    {
                        // The permission window is kept in service fields; it is only compared
                        // below when this lookup returned a row.
                        dtmPermissionFromDateTime = DateTime.Parse(dtData.Rows[0]["Permission_FromTime"].ToString());
                        dtmPermissionToDateTime = DateTime.Parse(dtData.Rows[0]["Permission_ToTime"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : CalculateLateEntry(Permission) ; EmployeeCodeId : " + inEmployeeCodeId + "; Date : " + dtmDate.ToString() + "; Error : " + ex.ToString());
                }
                DataTable dtLeaveData = new DataTable();
                try
                {
                    dtLeaveData = CheckLeaveAppliedorNot(inEmployeeCodeId, dtmDate);
                    if (dtLeaveData.Rows.Count > 0)
                    {
                        strLeaveDay = CheckLeave(dtmDate, dtLeaveData.Rows[0]["Leave_FromDate"].ToString(), dtLeaveData.Rows[0]["Leave_ToDate"].ToString(), dtLeaveData.Rows[0]["Leave_SessionFrom"].ToString(), dtLeaveData.Rows[0]["Leave_SessionTo"].ToString());
                    }

                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : CalculateLateEntry(Leave) ; EmployeeCodeId : " + inEmployeeCodeId + "; Date : " + dtmDate.ToString() + "; Error : " + ex.ToString());
                }

                string strShiftInTime = string.Empty;
                // On a first-session leave the day starts at the second half. If
                // inSecondHalfStartTime is empty, the permission and shift-start rules below apply
                // instead.
                if (strLeaveDay == "First Session")
                {
                    strShiftInTime = inSecondHalfStartTime;
                }
                if (strShiftInTime == string.Empty)
                {
                    if (dtData.Rows.Count > 0)
                    {
                        DateTime dtmShiftInDateTime1 = new DateTime();
                        dtmShiftInDateTime1 = DateTime.Parse(dtmDate.ToString("yyyy-MM-dd") + " " + inActualShfInTime);
                        // A shift start that falls inside the permission window moves to the
                        // window's end, so lateness is measured from when the permission ends.
                        if (dtmShiftInDateTime1 >= dtmPermissionFromDateTime && dtmShiftInDateTime1 <= dtmPermissionToDateTime)
                        {
                            strShiftInTime = DateTime.Parse(dtData.Rows[0]["Permission_ToTime"].ToString()).ToShortTimeString();
                        }
                        else
                        {
                            strShiftInTime = inActualShfInTime;
                        }
                    }
                    else
                    {
                        strShiftInTime = inActualShfInTime;
                    }
                }

                tsShiftInTime = DateTime.Parse(strShiftInTime).TimeOfDay;
                tsGraceInTime = new TimeSpan();
                dtmShiftInDateTime = new DateTime();
                dtmGraceInDateTime = new DateTime();
                // Grace is added to the shift start. For example, 09:00 plus 00:15 gives 09:15.
                tsGraceInTime = tsShiftInTime.Add(DateTime.Parse(inShftGraceInTime).TimeOfDay);
                dtmShiftInDateTime = DateTime.Parse(strDate + " " + tsShiftInTime.ToString());
                dtmGraceInDateTime = DateTime.Parse(strDate + " " + tsGraceInTime.ToString());

                tsFirstInTime = DateTime.Parse(tsFirstInTime.ToString().Substring(0, 5)).TimeOfDay;

                // Lateness is measured from the shift start, not from the grace limit. A first
                // punch at 09:20 with a 09:15 limit gives 20 minutes, and one at 09:10 gives zero.
                if (dtmFirstInDateTime > dtmGraceInDateTime)
                {
                    tsLateEntry = dtmFirstInDateTime.Subtract(dtmShiftInDateTime);
                    strLateEntry = GetTotalHours(tsLateEntry);
                }

                if (strLateEntry == string.Empty)
                {
                    strLateEntry = "00:00";
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculateLateEntry ; EmployeeCodeId : " + inEmployeeCodeId + "; Date : " + dtmDate.ToString() + "; Error : " + ex.ToString());
            }
            return (tsLateEntry);
        }

        /// <summary>
        /// Runs Proc_Ta_ResetBonusLeaveForService for the employee and date; a failure is only
        /// logged.
        /// </summary>
        public void ResetBonusLeave(string Employee_Code_Id, DateTime dtmDate)
        {
            try
            {
                OleDbParameter parEmployee_Code_Id = new OleDbParameter("@Employee_Code_Id", Employee_Code_Id);
                OleDbParameter pardtmDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] objSelParam2 = { parEmployee_Code_Id, pardtmDate };

                objDatafunction.SP_Execute(objSelParam2, "Proc_Ta_ResetBonusLeaveForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : ResetBonusLeave ; EmployeeCodeId : " + Employee_Code_Id + "; Date : " + dtmDate.ToString() + "; Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// Stores the first column of the procedure's first row in gstrCompanyId and returns it.
        /// With no row or on failure, the value is "0".
        /// </summary>
        public string GetLevelId(string inClk_EmpId, string inClk_Date)
        {
            try
            {
                DataTable dtData = new DataTable();
                OleDbParameter parinClk_EmpId = new OleDbParameter("@inClk_EmpId", inClk_EmpId);
                OleDbParameter parinClk_Date = new OleDbParameter("@inClk_Date", inClk_Date);
                OleDbParameter[] objSelParam1 = { parinClk_EmpId , parinClk_Date };

                dtData = objDatafunction.SelectDatas(objSelParam1,"Proc_Ta_GetLevelIdForService");
                if (dtData.Rows.Count != 0)
                {
                    gstrCompanyId = Convert.ToString(dtData.Rows[0][0]);
                }
                else
                {
                    gstrCompanyId = "0";
                }
            }
            catch (Exception ex)
            {
                gstrCompanyId = "0";
                WriteErrorToEventLog("DataProcess", "Function : GetLevelId(Proc.Name : Proc_Ta_GetLevelIdForService(" + inClk_EmpId + "," + inClk_Date + "); Error : " + ex.ToString());
            }
            return (gstrCompanyId);
        }

        /// <summary>
        /// The level value must be numeric text, because Convert.ToInt32 throws to the caller for
        /// anything else.
        /// </summary>
        public int GetCompanyId(string inClk_EmpId,string inClk_Date)
        {
            return (Convert.ToInt32(GetLevelId(inClk_EmpId,inClk_Date)));
        }

        /// <summary>
        /// Stores the "Id" column in gintCompanyId and returns it, or 0 when there is no row. On an
        /// exception the field is left as it was, so the value from the previous call is returned.
        /// </summary>
        public int GetCompanyId(int LevelId)
        {
            try
            {
                DataTable dtData = new DataTable();

                OleDbParameter parLevelId = new OleDbParameter("@LevelId", LevelId);
                OleDbParameter[] objSelParam = { parLevelId };
                dtData = objDatafunction.SelectDatas(objSelParam, "Proc_Ta_GetCompanyIdForService");
                if (dtData.Rows.Count > 0)
                {
                    gintCompanyId = int.Parse(Convert.ToString(dtData.Rows[0]["Id"]));
                }
                else
                {
                    gintCompanyId = 0;
                }
            }
            catch(Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : GetCompanyId ; LevelId : " + LevelId + " ; Error : " + ex.ToString());
            }
            return (gintCompanyId);
        }

        /// <summary>
        /// Maps one leave record onto dtmDate as "Full Day", "First Session" or "Second Session"
        /// (the session on leave), and both writes and returns strLeaveDay. A record that matches
        /// none of the cases returns the field's current value unchanged.
        /// </summary>
        public string CheckLeave(DateTime dtmDate, string inLeaveFromDate, string inLeaveToDate, string inLeaveFromSession, string inLeaveToSession)
        {
            DateTime dtmLeaveFromDate = DateTime.Parse(inLeaveFromDate);
            DateTime dtmLeaveToDate = DateTime.Parse(inLeaveToDate);
            string strLeaveFromSession = inLeaveFromSession;
            string strLeaveToSession = inLeaveToSession;

            // A leave that starts and ends on this day maps its sessions directly. If a half-day
            // value was already set by an earlier record, a second half-day record makes the day
            // "Full Day".
            if (dtmLeaveFromDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd") && dtmLeaveToDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd"))
            {
                if (strLeaveDay == string.Empty)
                {
                    if (strLeaveFromSession == "First half" && strLeaveToSession == "Second half")
                    {
                        strLeaveDay = "Full Day";
                    }
                    else if (strLeaveFromSession == "First half" && strLeaveToSession == "First half")
                    {
                        strLeaveDay = "First Session";
                    }
                    else if (strLeaveFromSession == "Second half" && strLeaveToSession == "Second half")
                    {
                        strLeaveDay = "Second Session";
                    }
                }
                else
                {
                    if ((strLeaveFromSession == "First half" && strLeaveToSession == "First half") || (strLeaveFromSession == "Second half" && strLeaveToSession == "Second half"))
                    {
                        strLeaveDay = "Full Day";
                    }
                }
            }
            else if (dtmLeaveFromDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd") && dtmLeaveToDate.ToString("yyyy-MM-dd") != dtmDate.ToString("yyyy-MM-dd"))
            {
                if (strLeaveFromSession == "First half")
                {
                    strLeaveDay = "Full Day";
                }
                else if (strLeaveFromSession == "Second half")
                {
                    strLeaveDay = "Second Session";
                }
            }
            else if (dtmLeaveFromDate.ToString("yyyy-MM-dd") != dtmDate.ToString("yyyy-MM-dd") && dtmLeaveToDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd"))
            {
                if (strLeaveToSession == "First half")
                {
                    strLeaveDay = "First Session";
                }
                else if (strLeaveToSession == "Second half")
                {
                    strLeaveDay = "Full Day";
                }
            }
            else if (DateTime.Parse(dtmLeaveFromDate.ToString("yyyy-MM-dd")) < dtmDate && DateTime.Parse(dtmLeaveToDate.ToString("yyyy-MM-dd")) > dtmDate)
            {
                strLeaveDay = "Full Day";
            }
            return (strLeaveDay);
        }

        /// <summary>
        /// Maps a leave type name to its category code, for example "Restricted Holiday" gives
        /// "RH". Any unlisted name gives an empty string.
        /// </summary>
        public string GetLeaveCategory(string inType)
        {
            string strLeaveCategory = string.Empty;

            switch (inType)
            {
                case "Leave":
                    strLeaveCategory = "Leave";
                    break;
                case "Restricted Holiday":
                    strLeaveCategory = "RH";
                    break;
                case "Comp Off":
                    strLeaveCategory = "Comp Off";
                    break;
                case "ESI":
                    strLeaveCategory = "ESI";
                    break;
                case "LOP":
                    strLeaveCategory = "LOP";
                    break;
            }
            return (strLeaveCategory);
        }

        /// <summary>
        /// Returns the "LeaveType" column for the id, or an empty string when there is no row, the
        /// value is null or empty, or the call fails.
        /// </summary>
        public string GetLeaveType(long inLeaveTypeId)
        {
            string strLeaveType = string.Empty;
            try
            {
                DataTable dtData = new DataTable();

                OleDbParameter parinLeaveTypeId = new OleDbParameter("@inLeaveTypeId", inLeaveTypeId);
                OleDbParameter[] objSelParam = { parinLeaveTypeId };
                dtData = objDatafunction.SelectDatas(objSelParam, "Proc_Ta_GetLeaveTypeForservice");

                if (dtData.Rows.Count > 0)
                {
                    if (dtData.Rows[0]["LeaveType"] != DBNull.Value && Convert.ToString(dtData.Rows[0]["LeaveType"]) != string.Empty)
                    {
                        strLeaveType = Convert.ToString(dtData.Rows[0]["LeaveType"]);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:Proc_Ta_GetLeaveTypeForservice(" + inLeaveTypeId + "); Error : " + ex.ToString());
            }
            return (strLeaveType);
        }

        /// <summary>
        /// Returns the year settings id that Proc_Ta_GetYearSettingIdForService finds for the date,
        /// or 0 when there is no row, the value is empty, or the call fails.
        /// </summary>
        public int GetYearSettingId(DateTime dtmDate)
        {
            int intReturnVal = 0;
            try
            {
                DataTable dtData = new DataTable();

                OleDbParameter pardtmDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] objSelParam = { pardtmDate};
                dtData = objDatafunction.SelectDatas(objSelParam, "Proc_Ta_GetYearSettingIdForService");
                if (dtData.Rows.Count > 0)
                {
                    if (dtData.Rows[0]["YearSettings_Id"] != DBNull.Value && Convert.ToString(dtData.Rows[0]["YearSettings_Id"]) != string.Empty)
                    {
                        intReturnVal = int.Parse(Convert.ToString(dtData.Rows[0]["YearSettings_Id"]));
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetYearSettingId ; Date : " + dtmDate.ToString() + "; Error : " + ex.ToString());
            }
            return (intReturnVal);
        }
        #endregion
    }
}
