/*
 * Works out attendance for a day on which an employee has no punches and writes it to that day's
 * processed-data row. The first branch that matches sets the attendance word, the forenoon and
 * afternoon session codes, the day count and the work hours to record: holiday or weekly off, then
 * leave, otherwise absent with any permission hours subtracted. The class members strLeaveDay and
 * dtPermission are read here, and dtPermission is also assigned here. The results are built into
 * one UPDATE statement, which is passed to a stored procedure through objDatafunction.
 */
#region includes
using System;
using System.Data;
using System.Data.OleDb;
#endregion;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService :System.ServiceProcess.ServiceBase
    {
        #region "commonFunctions"

        /// <summary>
        /// Maps the flags H, A, WO and P to their attendance words. Any other flag, including null,
        /// falls to the default case and returns an empty string.
        /// </summary>
        private string getAttendanceStatusUsingFlag(string strflag)
        {
            string strAttendance = "";
            switch (strflag)
            {
                case "H":
                    strAttendance = "Holiday";
                    break;
                case "A":
                    strAttendance = "Absent";
                    break;
                case "WO":
                    strAttendance = "Weekly Off";
                    break;
                case "P":
                   strAttendance= "Present";
                    break;            
                default:
                    break;
            }
            return strAttendance;
        }

        private void UpdateAttendance_PunchesNotAvailed(long inProcess_Rec_ID, int inEmployee_Id, string inEmployee_Code_Id, string inDate, bool isTempWeekday, int intYearSettingId, int intShiftId, DateTime dtmDate, DataTable dtShift, DateTime dtmWorkHrs, string strWorkHrs, int isAdditionalWeeklyOff, int HolidayId, DataTable dtLeave, int EarlyEntryCalc, int lateExitCalc, string strLeaveCode, string strLeaveCategory)
        {
            // Defaults describe one full day absent in both sessions, and the branches below
            // overwrite only what they decide.
            double dblTotalDays = 1;
            string strAttendance = "Absent";
            string strFNAtt = "Absent";
            string strANAtt = "Absent";
            string strLeaveTypeName = "";
            String StartTime = String.Empty;
            String EndTime = String.Empty;
            // Start and end times are taken only when the first shift row has non-null, non-empty
            // values. Otherwise they stay empty and those columns are left out of the update
            // later.
            if (dtShift.Rows.Count > 0)
            {
                if (dtShift.Rows[0]["Shift_StartTime"] != DBNull.Value && Convert.ToString(dtShift.Rows[0]["Shift_StartTime"]) != String.Empty)
                {
                    StartTime = Convert.ToString(dtShift.Rows[0]["Shift_StartTime"]);
                }
                if (dtShift.Rows[0]["Shift_EndTime"] != DBNull.Value && Convert.ToString(dtShift.Rows[0]["Shift_EndTime"]) != String.Empty)
                {
                    EndTime = Convert.ToString(dtShift.Rows[0]["Shift_EndTime"]);
                }
            }

            // A holiday outranks a weekly off. A shift id of -1 or the additional weekly off flag
            // gives Weekly Off. Both sessions get the same word, and leave rows are ignored in
            // this case.
            if (HolidayId != 0 || intShiftId == -1 || isAdditionalWeeklyOff == 1)
            {
                if (HolidayId != 0)
                {
                    strAttendance = getAttendanceStatusUsingFlag("H");
                }
                else if (intShiftId == -1 || isAdditionalWeeklyOff == 1)
                {
                    strAttendance = getAttendanceStatusUsingFlag("WO");
                }
                strANAtt = strAttendance;
                strFNAtt = strAttendance;
                ResetBonusLeave(inEmployee_Code_Id, dtmDate);
            }
            else if (dtLeave.Rows.Count > 0)
            {
                // With an empty category the attendance stays at the Absent defaults, but bonus
                // leave is still reset below.
                if (strLeaveCategory != string.Empty)
                {
                    if (strLeaveCategory == "Leave")
                    {
                        if (dtLeave.Rows[0]["LeaveType_id"] != DBNull.Value)
                        {
                            // A positive LeaveType_id is looked up by name, and strLeaveDay
                            // decides which sessions it covers. For example, "First Session" sets
                            // the forenoon code to the leave name, leaves the afternoon as Absent,
                            // gives a TotalDays of 0.5 and records the second-half working hours
                            // as WorkHrs.
                            if (int.Parse(Convert.ToString(dtLeave.Rows[0]["LeaveType_id"])) > 0)
                            {
                                strLeaveTypeName = GetLeaveType(int.Parse(Convert.ToString(dtLeave.Rows[0]["LeaveType_id"])));
                                if (strLeaveTypeName != String.Empty)
                                {
                                    switch (strLeaveDay)
                                    {
                                        case "Full Day":
                                            dblTotalDays = 1;
                                            strFNAtt = strLeaveTypeName;
                                            strANAtt = strLeaveTypeName;
                                            break;
                                        case "First Session":
                                            strFNAtt = strLeaveTypeName;
                                            // Unlike the start and end time reads, this assumes
                                            // dtShift has at least one row and a convertible
                                            // value. Otherwise Convert throws outside the try
                                            // block below, and the exception reaches the caller.
                                            dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                            dblTotalDays = 0.5;
                                            break;
                                        case "Second Session":
                                            strANAtt = strLeaveTypeName;
                                            dblTotalDays = 0.5;
                                            dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                            break;
                                        default:
                                            break;
                                    }
                                    // If the lookup returns an empty name, none of this runs and
                                    // the day stays Absent in both sessions.
                                    strAttendance = strLeaveTypeName;
                                }
                            }
                            else
                            {
                                // A LeaveType_id of zero or less takes the attendance word from
                                // the Type column, while both session codes keep their Absent
                                // defaults.
                                if (strLeaveDay == "Full Day")
                                {
                                    dblTotalDays = 1;
                                }
                                strAttendance = Convert.ToString(dtLeave.Rows[0]["Type"]);
                            }
                        }
                    }
                    else
                    {
                        // Any category other than "Leave" is used directly as the attendance word
                        // and as the code for the sessions it covers.
                        strAttendance = strLeaveCategory;
                        switch (strLeaveDay)
                        {
                            case "Full Day":
                                dblTotalDays = 1;
                                strFNAtt = strLeaveCategory;
                                strANAtt = strLeaveCategory;
                                break;
                            case "First Session":
                                strFNAtt = strLeaveCategory;
                                dblTotalDays = 0.5;
                                dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                break;
                            case "Second Session":
                                strANAtt = strLeaveCategory;
                                dblTotalDays = 0.5;
                                dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                break;
                            default:
                                break;
                        }
                    }
                }
                ResetBonusLeave(inEmployee_Code_Id, dtmDate);
            }
            else
            {
                // With no holiday, weekly off or leave, a positive shift means Absent. Any other
                // shift id leaves attendance empty, which the update below writes as Absent.
                if (intShiftId > 0)
                {
                    strAttendance = getAttendanceStatusUsingFlag("A");
                    strANAtt = strAttendance;
                    strFNAtt = strAttendance;
                    ResetBonusLeave(inEmployee_Code_Id, dtmDate);
                }
                else
                {
                    strAttendance = string.Empty;
                }
                dtPermission = CheckPermissionAppliedorNot(inEmployee_Code_Id, dtmDate);
                if (dtPermission.Rows.Count > 0)
                {
                    if (dtPermission.Rows[0]["No_Of_Hours"] != DBNull.Value && dtPermission.Rows[0]["No_Of_Hours"].ToString() != string.Empty)
                    {
                        // Subtracts the permission length from the work hours. For example, 08:00
                        // with No_Of_Hours "02:00" gives 06:00.
                        dtmWorkHrs = Convert.ToDateTime(dtmWorkHrs.Subtract(Convert.ToDateTime(dtPermission.Rows[0]["No_Of_Hours"].ToString()).TimeOfDay));
                    }
                }
            }
            // Only the query building and execution are inside this try block, so failures in the
            // attendance decision above propagate to the caller.
            try
            {
                // Text values are embedded as N'' literals with single quotes doubled. Numbers are
                // concatenated as they stand, and the row is marked processed with its Status
                // cleared.
                string strQry = "UPDATE TA_Tbl_ProcessedData SET Shift_Id=" + intShiftId + ",TotalDays=" + dblTotalDays + ",LeaveCode =N'" + strLeaveCode.Replace("'", "''") + "',ProcessFlag = 1,Status = NULL,";
                if (strAttendance == string.Empty)
                {
                    strQry += "Attendance = N'Absent',";
                    strQry = strQry + " FNAttendanceCode=N'" + strFNAtt.Replace("'", "''") + "' , ANAttendanceCode=N'" + strANAtt.Replace("'", "''") + "',";
                }
                else
                {
                    strQry = strQry + "Attendance = N'"+ strAttendance.Replace("'", "''")+"',";
                    strQry = strQry + " FNAttendanceCode=N'" + strFNAtt.Replace("'", "''") + "' , ANAttendanceCode=N'" + strANAtt.Replace("'", "''") + "',";
                }
                // No punches exist, so every punch-derived time, date and minute column is reset
                // to zero or null.
                strQry += "InTime =N'00:00',LateIn=N'00:00',LateInMins=0,Inpunch=NULL,Indate=NULL,";
                strQry += "OutTime =N'00:00',EarlyOut=N'00:00',EarlyOutMins=0,HrsExtra=N'00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT=N'00:00',OffOT=N'00:00',HolOT=N'00:00',Outdate=NULL,Outpunch=NULL,";
                if (intShiftId > 0)
                {
                    string strWorkHours = string.Empty;
                    string strWorkMins = string.Empty;
                    // strLeaveDay is read here whichever branch ran above, so a "Full Day" value
                    // zeroes WorkHrs even for an absent day.
                    if (strLeaveDay == "Full Day")
                    {
                        strQry += "WorkHrs =N'00:00'";
                    }
                    else
                    {
                        if (isTempWeekday == true)
                        {
                            // On a temporary weekday the passed work-hours text is written as is,
                            // and null becomes an empty string.
                            strQry = strQry + "WorkHrs =N'" + (strWorkHrs ?? string.Empty).Replace("'", "''") + "'";
                        }
                        else
                        {
                            // Pads hour and minute to two digits. For example, 7 hours 5 minutes
                            // becomes "07:05".
                            strWorkHours = dtmWorkHrs.Hour.ToString().Length > 1 ? dtmWorkHrs.Hour.ToString() : "0" + dtmWorkHrs.Hour.ToString();
                            strWorkMins = dtmWorkHrs.Minute.ToString().Length > 1 ? dtmWorkHrs.Minute.ToString() : "0" + dtmWorkHrs.Minute.ToString();
                            strQry = strQry + "WorkHrs =N'" + strWorkHours + ":" + strWorkMins + "'";
                        }
                    }
                    if (StartTime!="")
                    {
                        strQry = strQry + ",Shift_StartTime =N'" + StartTime.Replace("'", "''") + "'";
                    }
                    if (EndTime != "")
                    {
                        strQry = strQry + ",Shift_EndTime =N'" + EndTime.Replace("'", "''") + "'";
                    }
                }
                else
                {
                    // With no positive shift the work hours and shift times are cleared rather
                    // than zeroed.
                    strQry += "WorkHrs = NULL";
                    strQry += ",Shift_StartTime = NULL";
                    strQry += ",Shift_EndTime = NULL";
                }
                // Only a value of exactly 1 is stored, and any other value becomes 0.
                strQry = strQry + ",EarlyEntry =" + (EarlyEntryCalc == 1 ? EarlyEntryCalc : 0).ToString();
                strQry = strQry + ",LateExit = " + (lateExitCalc == 1 ? lateExitCalc : 0).ToString();
                strQry += ",HrsWork =N'00:00',HrsOT =N'00:00'";
                strQry += ",HrsLess =N'00:00',LessHoursInMins=0";
                strQry += ",BreakHrs =N'00:00'";
                strQry += ",LunchHrs =N'00:00'";
                strQry += ",HoursWorkInMins =N'0'";
                strQry += ",BreakHrsInMins =N'0'";
                strQry += ",LunchHrsInMins =N'0',WorkHoursInMins=0";

                strQry = strQry + ",YearSettingId =N'" + intYearSettingId + "'";
                // Uses whatever dtPermission currently holds. This method refreshes it only in the
                // no-leave branch above.
                if (dtPermission.Rows.Count > 0)
                {
                    DateTime permissionToTime = Convert.ToDateTime(Convert.ToString(dtPermission.Rows[0]["Permission_ToTime"]));
                    DateTime permissionFromTime = Convert.ToDateTime(Convert.ToString(dtPermission.Rows[0]["Permission_FromTime"]));
                    // The span between the from and to times is formatted as a TimeSpan string.
                    // For example, 10:00 to 11:30 gives "01:30:00", and that text is converted to
                    // the stored minutes.
                    TimeSpan dateDiffResult = permissionToTime.Subtract(permissionFromTime);
                    strQry = strQry + ",PermissionHrsInMins=N'" + ConvertHoursMinsToMinutes(dateDiffResult.ToString()) + "'";
                    strQry = strQry + ",PermissionHrs =N'" + Convert.ToString(dtPermission.Rows[0]["No_Of_Hours"]).Replace("'", "''") + "'";
                }
                else
                {
                    strQry += ",PermissionHrsInMins= 0";
                    strQry += ",PermissionHrs=N'00:00'";
                }
                strQry = strQry + " WHERE Process_Rec_ID = " + inProcess_Rec_ID;
                if (strQry != string.Empty)
                {
                    // The whole statement travels as the single @UpdateQuery parameter of
                    // Proc_Ta_UpdateProcessedDataForService rather than being run directly.
                    OleDbParameter parInMsg = new OleDbParameter("@UpdateQuery", strQry);
                    OleDbParameter[] param ={ parInMsg };
                    objDatafunction.SP_Execute(param, "Proc_Ta_UpdateProcessedDataForService");
                }
            }
            catch (Exception setError)
            {
                // Errors are logged with the process record, employee and date and are not
                // rethrown, so the caller continues with the next work.
                WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData3); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + setError.ToString());
            }
        }
        #endregion  
    }
}
