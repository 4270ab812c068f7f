/*
 * Wraps the service's database work and a few time helpers in one class. Most methods build
 * positional OleDb parameters, call a stored procedure or query through objDatafunction, and turn
 * the first row, a return value or a DataTable into a simple result. Lookups such as GetFirstIn,
 * GetShiftId, CheckHoliday and the DataTable getters log failures with WriteErrorToEventLog and
 * hand back a default: an empty string, 0 or an empty table. GetLastOut, GetLastOutPunchType and
 * the attendance and allowance updates rethrow instead, so their callers must catch.
 * GetOvertimeDetails returns nothing and writes its results into the class fields NormalOTmins,
 * Spec_OTmins1, Spec_OTmins2, strNormalOT, strspecialOT1 and strspecialOT2, so callers read those
 * fields after the call.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.ServiceProcess;
namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        /// <summary>
        /// Returns the FirstIn column of the procedure's first row as text. It returns an empty
        /// string when there is no row, the value is null or empty, or the call fails; a failure is
        /// logged but not rethrown. The date is passed on as the caller's string, unparsed.
        /// </summary>
        public string GetFirstIn(string inSwipeCardNo, string inDate)
        {
            DataTable FirstIn = new DataTable();
            string s_FirstIn = string.Empty;
            try
            {
                OleDbParameter parSwipeCardNo = new OleDbParameter("@inSwipeCardNo", inSwipeCardNo);
                OleDbParameter parDate = new OleDbParameter("@inDate", inDate);
                OleDbParameter[] parOleParameter = new OleDbParameter[2] { parSwipeCardNo, parDate };
                FirstIn = objDatafunction.SelectDatas(parOleParameter, "Proc_Ta_GetFirstInDetailsForService");
                // Rows.Count is tested first so Rows[0] is never indexed on an empty table, and
                // DBNull is tested before the value is converted to text.
                if ((FirstIn.Rows.Count > 0) && (FirstIn.Rows[0]["FirstIn"] != DBNull.Value) && (Convert.ToString(FirstIn.Rows[0]["FirstIn"]) != string.Empty))
                {
                    s_FirstIn = Convert.ToString(FirstIn.Rows[0]["FirstIn"]);
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : GetFirstIn(Proc.Name:Proc_Ta_GetFirstInDetailsForService(" + inSwipeCardNo + "," + inDate + "); Error : " + ex.ToString());
            }
            return s_FirstIn;
        }


        /// <summary>
        /// Works like GetFirstIn but also sends the company id and shift id to a different
        /// procedure. On failure it logs and rethrows rather than returning an empty string.
        /// </summary>
        public string GetLastOut(string inSwipeCardNo, string inDate, int intShiftId)
        {
            DataTable LastOut = new DataTable();
            string s_LastOut = string.Empty;
            try
            {
                OleDbParameter parSwipeCardNo = new OleDbParameter("@Employeecode", inSwipeCardNo);
                OleDbParameter parDate = new OleDbParameter("@Date", inDate);
                // The company id here comes from the string field gstrCompanyId, while
                // FillTempProcessTable and FillMissedOutEmployees pass the int field
                // gintCompanyId.
                OleDbParameter parCompanyId = new OleDbParameter("@CompanyId", gstrCompanyId);
                OleDbParameter parintShiftId = new OleDbParameter("@intShiftId", intShiftId);
                OleDbParameter[] parOleParameter = new OleDbParameter[4] { parSwipeCardNo, parDate, parCompanyId, parintShiftId };
                LastOut = objDatafunction.SelectDatas(parOleParameter, "Proc_Ta_GetLastOutForServiceDataProcess");
                if ((LastOut.Rows.Count > 0) && (LastOut.Rows[0]["LastOut"] != DBNull.Value) && (Convert.ToString(LastOut.Rows[0]["LastOut"]) != string.Empty))
                {
                    s_LastOut = Convert.ToString(LastOut.Rows[0]["LastOut"]);
                }

                return s_LastOut;
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetLastOut; SwipeCardNo : " + inSwipeCardNo + "; Date : " + inDate + "; Error : " + ex.ToString());
                // Rethrowing means a database failure stops the caller's processing for this
                // employee and date instead of reading as "no last out".
                throw ex;
            }
        }

        /// <summary>
        /// Runs the month-closure procedure with the company id and default month-closure date held
        /// in class fields. Nothing is returned, and a failure is only logged, so later steps run
        /// even if this one did not.
        /// </summary>
        public void FillTempProcessTable()
        {
            try
            {
                OleDbParameter parCompanyId = new OleDbParameter("@CompanyId", gintCompanyId);
                OleDbParameter parDefaultMonthClosureDate = new OleDbParameter("@DefaultMonthClosureDate", gstrDefaultMonthClosureDate);

                OleDbParameter[] parOleParam = new OleDbParameter[2] { parCompanyId, parDefaultMonthClosureDate };
                objDatafunction.SP_Execute(parOleParam, "Proc_Ta_GetMonthClosureEndDateForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillTempProcessTable(Proc.Name:Proc_Ta_GetMonthClosureEndDateForService(" + gintCompanyId + "," + gstrDefaultMonthClosureDate + ")) ; Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// This function will select all the employees having missed out swipes
        /// </summary>
        /// 
        public void FillMissedOutEmployees()
        {
            // The three procedures run in a fixed order: delete, then children levels for
            // gintCompanyId, then insert process data. Each has its own try block, so a failure in
            // one is logged and the later ones still run.
            try
            {
                objDatafunction.SP_Execute_NoParam("Proc_Ta_Delete_CompanyDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillMissedOutEmployees() ; Error : " + ex.ToString());
            }
            // The parameter is built from the gintCompanyId field at call time, so that field must
            // be set before this method runs.
            OleDbParameter parParentID = new OleDbParameter("@ParentID", gintCompanyId);
            OleDbParameter[] parOleParam = new OleDbParameter[1] { parParentID };
            try
            {
                objDatafunction.SP_Execute(parOleParam, "Proc_Ta_GetChildrenLevels");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillMissedOutEmployees(Proc.Name: Proc_Ta_GetChildrenLevels(" + gintCompanyId + ")) ; Error : " + ex.ToString());
            }
            try
            {
                objDatafunction.SP_Execute_NoParam("PROC_TA_INSERT_PROCESSDATA_SERVICE");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillMissedOutEmployees(Proc.Name:PROC_TA_INSERT_PROCESSDATA_SERVICE) ; Error : " + ex.ToString());
            }
        }


        /// <summary>
        /// Resolves the company or level id through GetLevelId, then asks a scalar procedure for
        /// the shift id. It returns 0 when anything fails, including a GetLevelId result that
        /// Convert.ToInt32 cannot convert. Callers cannot tell that case apart from a real 0.
        /// </summary>
        public int GetShiftId(int inEmployeeId, DateTime dtmDate, string inEmployee_Code_Id)
        {
            int intShiftId = 0;
            int intCompanyId = 0;

            try
            {
                // GetLevelId receives the date as text in the current culture's format, while the
                // shift procedure below receives the DateTime value itself.
                intCompanyId = Convert.ToInt32(GetLevelId(inEmployee_Code_Id, Convert.ToString(dtmDate)));
                OleDbParameter parEMPLOYEEAUTOID = new OleDbParameter("@EMPLOYEEAUTOID", inEmployeeId);
                OleDbParameter par_DATE = new OleDbParameter("@DATE", dtmDate);
                OleDbParameter parCOMPANYID = new OleDbParameter("@COMPANYID", intCompanyId);
                OleDbParameter[] parOleParameter = new OleDbParameter[3] { parEMPLOYEEAUTOID, par_DATE, parCOMPANYID };
                intShiftId = objDatafunction.SP_ExecuteScalar(parOleParameter, "Proc_TA_SelectShiftIdForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:Proc_TA_SelectShiftIdForService(" + inEmployeeId + "," + dtmDate + "); Error : " + ex.ToString());
            }

            return intShiftId;
        }

        /// <summary>
        /// Turns a minute count into "HH:mm" text. The hours are floored, and the remaining minutes
        /// are rounded by Convert.ToInt32, which rounds to the nearest value with ties going to
        /// even. For example, 135 gives 2 hours and 15 minutes, so the result is "02:15". The "00"
        /// format only pads, so 6000 minutes prints as "100:00".
        /// </summary>
        public string TimeFormat(double TotMins)
        {
            string hours_str = string.Empty;
            double hours = Math.Floor(TotMins / 60);
            double mins = TotMins % (60);
            int int_Hours = Convert.ToInt32(hours);
            int int_Min = Convert.ToInt32(mins);
            // A remainder such as 59.6 rounds up to 60. This branch folds that into the hours, so
            // 59.6 minutes becomes "01:00" rather than "00:60".
            if (Convert.ToInt32(mins) >= 60)
            {
                int_Min = Convert.ToInt32(mins) % 60;
                int_Hours = int_Hours + (Convert.ToInt32(mins) / 60);
            }
            hours_str = int_Hours.ToString("00") + ":" + int_Min.ToString("00");

            return hours_str;
        }

        /// <summary>
        /// Parses "H:m" text into total minutes, so "08:30" gives 8*60+30 = 510. There is no try
        /// block: null, a missing colon, or a part that is not a number or does not fit in a short
        /// throws to the caller. Any parts after the second are ignored, so "1:2:3" gives 62.
        /// </summary>
        public int ConvertHoursMinsToMinutes(string inHoursMins)
        {
            int intHours = 0;
            int intMins = 0;
            string[] strHMSplit = inHoursMins.Split(':');
            intHours = short.Parse(strHMSplit[0]);
            intMins = short.Parse(strHMSplit[1]);
            return (intHours * 60) + intMins;
        }

        /// <summary>
        /// Does the same floor-and-round arithmetic as TimeFormat. For example, 1439.7 gives 23
        /// hours and a remainder of 59.7, which rounds to 60 and carries over, so the result is
        /// "24:00".
        /// </summary>
        public string ConvertMinutesToHoursMins(double inTotalMinutes)
        {
            double hours = Math.Floor(inTotalMinutes / 60);
            double mins = inTotalMinutes % (60);
            int int_Hours = Convert.ToInt32(hours);
            int int_Min = Convert.ToInt32(mins);
            if (Convert.ToInt32(mins) >= 60)
            {
                int_Min = Convert.ToInt32(mins) % 60;
                int_Hours = int_Hours + (Convert.ToInt32(mins) / 60);
            }
            return int_Hours.ToString("00") + ":" + int_Min.ToString("00");
        }


        /// <summary>
        /// Returns 1 when dtmDate is the configured nth weekday of its month for any row the
        /// procedure returns, and 0 otherwise. A failure is logged, and the result then depends on
        /// whether an earlier row had already matched.
        /// </summary>
        public int CheckAdditionalWeekOff(DateTime dtmDate, string SwipeCardNo)
        {
            int intWeekNo = 0;
            int intDayNo = 0;
            string strAWO = "NE";
            try
            {
                OleDbParameter parSwipeCardNo = new OleDbParameter("@SwipeCardNo", SwipeCardNo);
                OleDbParameter pardtmDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] parOleParameter = new OleDbParameter[2] { parSwipeCardNo, pardtmDate };
                DataTable dlAdditionalWeek = new DataTable();
                dlAdditionalWeek = objDatafunction.SelectDatas(parOleParameter, "Proc_Ta_CheckAdditionalWeekOffForService");
                for (int index = 0; index < dlAdditionalWeek.Rows.Count; index++)
                {
                    // A row needs a non-empty day name, which GetWeekDay maps to 1..7, and a
                    // recognised week label before it is tested.
                    if (dlAdditionalWeek.Rows[index]["Addl_WeekOff_Day"] != DBNull.Value && Convert.ToString(dlAdditionalWeek.Rows[index]["Addl_WeekOff_Day"]) != string.Empty)
                    {
                        intDayNo = GetWeekDay(Convert.ToString(dlAdditionalWeek.Rows[index]["Addl_WeekOff_Day"]));
                    }
                    if (dlAdditionalWeek.Rows[index]["Addl_WeekOff_Week"] != DBNull.Value && Convert.ToString(dlAdditionalWeek.Rows[index]["Addl_WeekOff_Week"]) != string.Empty)
                    {
                        // Only these five exact labels give a week number. Any other text gives 0,
                        // which skips the date test for that row.
                        switch (Convert.ToString(dlAdditionalWeek.Rows[index]["Addl_WeekOff_Week"]))
                        {
                            case "First Week":
                                intWeekNo = 1;
                                break;
                            case "Second Week":
                                intWeekNo = 2;
                                break;
                            case "Third Week":
                                intWeekNo = 3;
                                break;
                            case "Fourth Week":
                                intWeekNo = 4;
                                break;
                            case "Fifth Week":
                                intWeekNo = 5;
                                break;
                            default:
                                intWeekNo = 0;
                                break;
                        }
                    }

                    if ((intWeekNo != 0) && (intDayNo != 0))
                    {
                        // This builds the first day of dtmDate's month at midnight; it anchors the
                        // weekday arithmetic below.
                        DateTime dtmFirstDate = DateTime.Parse(Convert.ToString(dtmDate.Month) + "/" + "01" + "/" + Convert.ToString(dtmDate.Year));
                        string strMonthFirstDayName = Convert.ToString(dtmFirstDate.DayOfWeek);
                        // The DayOfWeek name produced above is always one of the seven English
                        // names GetWeekDay recognises, so intCurrentDayNo is always between 1 and
                        // 7.
                        int intCurrentDayNo = GetWeekDay(strMonthFirstDayName);
                        int mydiff;
                        // This counts the days from the 1st to the first occurrence of the target
                        // weekday. For example, if the 1st is a Wednesday (4) and the target is
                        // Monday (2): (4+5)%7 = 2, then (7-2)%7 = 5, so the first Monday is the
                        // 6th. When the 1st is already the target day, the outer %7 turns 7 into
                        // 0.
                        mydiff = (7 - ((intCurrentDayNo + (7 - intDayNo)) % 7)) % 7;
                        // Adding (week-1)*7 moves to the nth occurrence, so "Second Week" Monday
                        // in the example above is the 13th. The comparison is exact DateTime
                        // equality, so a dtmDate with a time part never matches. A fifth
                        // occurrence that spills into the next month can never equal dtmDate
                        // either.
                        if (dtmFirstDate.AddDays((mydiff) + ((intWeekNo - 1) * 7)) == dtmDate)
                        {
                            strAWO = "E";
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CheckAdditionalWeekOff ; SwipeCardNo : " + SwipeCardNo + "; Date : " + dtmDate + "; Error : " + ex.ToString());
            }
            // The internal "E" or "NE" marker becomes the 1 or 0 that callers receive.
            if (strAWO == "E")
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Maps an exact, case-sensitive English day name to 1 (Sunday) through 7 (Saturday). Any
        /// other text, including null, returns 0, and CheckAdditionalWeekOff uses 0 to skip a row.
        /// </summary>
        public int GetWeekDay(string WeekDayName)
        {
            int intDayNo = 0;
            try
            {
                switch (WeekDayName)
                {
                    case "Sunday":
                        intDayNo = 1;
                        break;
                    case "Monday":
                        intDayNo = 2;
                        break;
                    case "Tuesday":
                        intDayNo = 3;
                        break;
                    case "Wednesday":
                        intDayNo = 4;
                        break;
                    case "Thursday":
                        intDayNo = 5;
                        break;
                    case "Friday":
                        intDayNo = 6;
                        break;
                    case "Saturday":
                        intDayNo = 7;
                        break;

                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "GetWeekDay()\r\n" + ex.Message);
            }
            return intDayNo;
        }

        /// <summary>
        /// Returns the shift-details table for the shift id. On failure it returns the freshly
        /// created table, which has no rows and no columns, so callers that index columns by name
        /// must check Rows.Count first.
        /// </summary>
        public DataTable GettingShiftDetailsUsingShiftId(int intShiftId)
        {
            DataTable dsGetShiftDetails = new DataTable();
            try
            {
                OleDbParameter parintShiftId = new OleDbParameter("@intShiftId", intShiftId);
                OleDbParameter[] parOleParameter = new OleDbParameter[1] { parintShiftId };
                dsGetShiftDetails = objDatafunction.SelectDatas(parOleParameter, "Proc_TA_ShiftDetailsByIdForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:Proc_TA_ShiftDetailsByIdForService(" + intShiftId + ")\r\n" + ex.Message);
            }
            return dsGetShiftDetails;
        }

        /// <summary>
        /// Returns the leave rows for the employee code and date. On failure the result is an empty
        /// table with no columns, and the error is logged.
        /// </summary>
        public DataTable CheckLeaveAppliedorNot(string inEmployeeCodeId, DateTime dtmDate)
        {
            DataTable dsLeaveDetails = new DataTable();
            try
            {
                OleDbParameter parinEmployeeCodeId = new OleDbParameter("@inEmployee_Code_Id", inEmployeeCodeId);
                OleDbParameter pardtmDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] parOleParameter = new OleDbParameter[2] { parinEmployeeCodeId, pardtmDate };
                dsLeaveDetails = objDatafunction.SelectDatas(parOleParameter, "Proc_Ta_SelectLeaveDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:Proc_Ta_SelectLeaveDetailsForService(" + inEmployeeCodeId + "," + dtmDate + ")\r\n" + ex.Message);
            }
            return dsLeaveDetails;
        }

        /// <summary>
        /// Works the same way as CheckLeaveAppliedorNot, but calls the permission procedure.
        /// </summary>
        public DataTable CheckPermissionAppliedorNot(string inEmployeeCodeId, DateTime dtmDate)
        {
            DataTable dsPermissionDetails = new DataTable();
            try
            {
                OleDbParameter parinEmployeeCodeId = new OleDbParameter("@inEmployee_Code_Id", inEmployeeCodeId);
                OleDbParameter pardtmDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] parOleParameter = new OleDbParameter[2] { parinEmployeeCodeId, pardtmDate };
                dsPermissionDetails = objDatafunction.SelectDatas(parOleParameter, "Proc_Ta_GettingPermissionDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:Proc_Ta_GettingPermissionDetailsForService(" + inEmployeeCodeId + "," + dtmDate + ")\r\n" + ex.Message);
            }
            return dsPermissionDetails;
        }

        /// <summary>
        /// The same date string is sent as both the start and end of the range, so only that one
        /// day is checked, with holiday type fixed to "G". The procedure's return value is the
        /// count. A failure also returns 0, which looks the same as "not a holiday".
        /// </summary>
        public int CheckHoliday(string Date, int inEmployee_Id)
        {
            int intHolidayCount = 0;
            try
            {
                OleDbParameter parFromDate = new OleDbParameter("@FromDate", Date);
                OleDbParameter parToDate = new OleDbParameter("@ToDate", Date);
                OleDbParameter parHolidayType = new OleDbParameter("@HolidayType", "G");
                OleDbParameter parEmployeeId = new OleDbParameter("@EmployeeAutoId", inEmployee_Id);
                OleDbParameter[] parOleParameter = new OleDbParameter[4] { parFromDate, parToDate, parHolidayType, parEmployeeId };
                intHolidayCount = objDatafunction.SP_ExecuteWithReturn(parOleParameter, "Proc_TA_CheckHolidayBasedOnLevel");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "CheckHoliday()\r\n" + ex.Message);
            }
            return intHolidayCount;
        }
        /// <summary>
        /// Returns the company's basic shift-setting rows. On failure it returns an empty table,
        /// and the error is logged.
        /// </summary>
        public DataTable OverTimeStatus(int intCompanyId)
        {
            DataTable dsBasicShiftSettings = new DataTable();
            try
            {
                OleDbParameter parintCompanyId = new OleDbParameter("@CompanyId", intCompanyId);
                OleDbParameter[] parOleParameter = new OleDbParameter[1] { parintCompanyId };
                dsBasicShiftSettings = objDatafunction.SelectDatas(parOleParameter, "Proc_Ta_GetBasicShiftSettingDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "OverTimeStatus()\r\n" + ex.Message);
            }
            return dsBasicShiftSettings;
        }

        /// <summary>
        /// Runs two queries: the first finds the highest Clk_Id among the non-void clock rows that
        /// have an out date for this card and date, and the second reads that row's out punch type.
        /// It returns an empty string when there is no such row or the value is empty. Failures are
        /// logged and rethrown.
        /// </summary>
        public string GetLastOutPunchType(string inSwipeCardNo, string inDate)
        {
            string strQuery = string.Empty;
            string strQuery1 = string.Empty;
            string strLastOutPunchType = string.Empty;
            int iLastClockID = 0;

            try
            {
                DataTable dsLastOutPunchType = new DataTable();
                DataTable dsLastOutPunchType1 = new DataTable();
                // Both values are embedded in the SQL text after EscapeSqlText doubles their
                // single quotes. Clk_Date is compared with a text literal, so inDate must be in a
                // form the server can convert.
                strQuery = "SELECT MAX(Clk_Id) AS LastOut FROM TA_Tbl_ClockDetails WHERE Clk_EmpId = '" + EscapeSqlText(inSwipeCardNo) + "' AND Clk_Date = '" + EscapeSqlText(inDate) + "' AND Clk_OutDate IS NOT NULL AND IsVoid = 0";
                dsLastOutPunchType = objDatafunction.ExeQuery(strQuery, "TA_Tbl_ClockDetails");

                if ((dsLastOutPunchType.Rows.Count > 0) && (dsLastOutPunchType.Rows[0]["LastOut"] != DBNull.Value) && (dsLastOutPunchType.Rows[0]["LastOut"].ToString() != string.Empty))
                {
                    iLastClockID = Convert.ToInt32(dsLastOutPunchType.Rows[0]["LastOut"]);
                    // The second query runs only for a positive id, so a MAX of 0 or less is
                    // treated like no row.
                    if (iLastClockID > 0)
                    {
                        // The id is an int formatted by the code itself, so it needs no quoting or
                        // escaping.
                        strQuery1 = "SELECT Clk_OutPunchType AS LastOut FROM TA_Tbl_ClockDetails WHERE Clk_Id = " + iLastClockID.ToString();
                        dsLastOutPunchType1 = objDatafunction.ExeQuery(strQuery1, "TA_Tbl_ClockDetails");
                        if ((dsLastOutPunchType1.Rows.Count > 0) && (dsLastOutPunchType1.Rows[0]["LastOut"] != DBNull.Value) && (dsLastOutPunchType1.Rows[0]["LastOut"].ToString() != string.Empty))
                        {
                            strLastOutPunchType = Convert.ToString(dsLastOutPunchType1.Rows[0]["LastOut"]);
                        }
                    }
                }

                return strLastOutPunchType;

            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetLastOutPunchType; SwipeCardNo : " + inSwipeCardNo + "; Date : " + inDate + "; Error : " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, a'b becomes a''b. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Works like GetFirstIn, but calls the first-in punch-type procedure. It returns an empty
        /// string on no data or on a logged failure.
        /// </summary>
        public string GetFirstInPunchType(string inSwipeCardNo, string inDate)
        {
            DataTable FirstIn = new DataTable();
            string s_FirstIn = string.Empty;

            try
            {
                OleDbParameter parSwipeCardNo = new OleDbParameter("@inSwipeCardNo", inSwipeCardNo);
                OleDbParameter parDate = new OleDbParameter("@inDate", inDate);
                OleDbParameter[] parOleParameter = new OleDbParameter[2] { parSwipeCardNo, parDate };
                FirstIn = objDatafunction.SelectDatas(parOleParameter, "Proc_Ta_GetFirstInPunchTypeForService");
                if ((FirstIn.Rows.Count > 0) && (FirstIn.Rows[0]["FirstIn"] != DBNull.Value) && (Convert.ToString(FirstIn.Rows[0]["FirstIn"]) != string.Empty))
                {
                    s_FirstIn = Convert.ToString(FirstIn.Rows[0]["FirstIn"]);
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetFirstInPunchType; SwipeCardNo : " + inSwipeCardNo + "; Date : " + inDate + "; Error : " + ex.Message);
            }
            return s_FirstIn;
        }
        /// <summary>
        /// Runs the bonus-leave update procedure with no parameters. A failure is logged and not
        /// rethrown.
        /// </summary>
        public void UpdateBLLeave()
        {
            try
            {
                objDatafunction.SP_Execute_NoParam("Proc_Ta_UpdateBonusLeavesForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : Proc_Ta_UpdateBonusLeavesForService();Error : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the procedure's return value for the page id. Any exception is swallowed without
        /// logging and gives 0, so a database failure reads the same as a page that is not found.
        /// </summary>
        public int CheckPageExistsInLicense(int pageID)
        {
            int iPageCount = 0;
            try
            {
                // if page exists count will return more than 0
                OleDbParameter parinEmployeeCodeId = new OleDbParameter("@pageID", pageID);
                OleDbParameter[] parOleParameter = new OleDbParameter[1] { parinEmployeeCodeId };
                iPageCount = objDatafunction.SP_ExecuteWithReturn(parOleParameter, "Proc_TA_CheckPageExistsInLicense");
            }
            catch
            {
                iPageCount = 0;
            }
            return iPageCount;
        }

        /// <summary>
        /// Passes the eight values to the attendance procedure in exactly this array order. Nothing
        /// is logged here; any failure is rethrown to the caller.
        /// </summary>
        public void UpdateAttendance_NordaNix(string EmployeeCodeID, DateTime Date, int EmpCategoryID, String FirstSession, String SecondSession, String Intime, String Outtime, int ShiftID)
        {
            try
            {
                OleDbParameter parEmployeeCodeID = new OleDbParameter("@EmployeeCodeID", EmployeeCodeID);
                OleDbParameter parDate = new OleDbParameter("@Date", Date);
                OleDbParameter parEmpCategoryID = new OleDbParameter("@EmpCategoryID", EmpCategoryID);
                OleDbParameter parFirstSession = new OleDbParameter("@FirstSession", FirstSession);
                OleDbParameter parSecondSession = new OleDbParameter("@SecondSession", SecondSession);
                OleDbParameter parIntime = new OleDbParameter("@Intime", Intime);
                OleDbParameter parOuttime = new OleDbParameter("@Outtime", Outtime);
                OleDbParameter parShiftID = new OleDbParameter("@ShiftID", ShiftID);
                OleDbParameter[] parOleParam = new OleDbParameter[8] { parEmployeeCodeID, parDate, parEmpCategoryID, parFirstSession, parSecondSession, parIntime, parOuttime, parShiftID };
                objDatafunction.SP_Execute(parOleParam, "Proc_TA_UpdateAttendance_Nordanix");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets normal and two special overtime minute figures from the procedure and stores them,
        /// along with their "HH:mm" text, in class fields instead of returning them. Only
        /// ShftHolyOverTime, inIsOTRoundOff and inShiftSettingsId are used locally; the other
        /// parameters go to the procedure. If the procedure returns no rows, or a column is null,
        /// the matching fields keep whatever values they held before the call.
        /// </summary>
        public void GetOvertimeDetails(DateTime firstpunchTime, DateTime lastpunchtime, int companyID, Double totalOT, Double ShftHolyOverTime, string inIsOTRoundOff, long inShiftSettingsId, string flag, int shiftID, DateTime shiftDate)
        {
            try
            {
                DataTable dt = new DataTable();
                OleDbParameter FirstInDateTime = new OleDbParameter("@FirstInDateTime", firstpunchTime);
                OleDbParameter LastOutDateTime = new OleDbParameter("@LastOutDateTime", lastpunchtime);
                OleDbParameter CompanyID = new OleDbParameter("@CompanyID", companyID);
                OleDbParameter TotalOTMins = new OleDbParameter("@TotalOTMins", totalOT);
                OleDbParameter par_flag = new OleDbParameter("@flag", flag);
                OleDbParameter ShiftID = new OleDbParameter("@ShiftID", shiftID);
                OleDbParameter ShiftDate = new OleDbParameter("@ShiftDate", shiftDate);
                OleDbParameter[] parOleParameter = new OleDbParameter[7] { FirstInDateTime, LastOutDateTime, CompanyID, TotalOTMins, par_flag, ShiftID, ShiftDate };
                dt = objDatafunction.SelectDatas(parOleParameter, "CalculateSpecialOvertimeOnWeeklyAndHolidays");
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["Normal"] != DBNull.Value)
                    {
                        NormalOTmins = Convert.ToDouble(dt.Rows[0]["Normal"]);
                    }
                    if (dt.Rows[0]["Special1"] != DBNull.Value)
                    {
                        Spec_OTmins1 = Convert.ToDouble(dt.Rows[0]["Special1"]);
                    }
                    if (dt.Rows[0]["Special2"] != DBNull.Value)
                    {
                        Spec_OTmins2 = Convert.ToDouble(dt.Rows[0]["Special2"]);
                    }
                    // ShftHolyOverTime acts as a multiplier. For example, 90 normal minutes times
                    // 1.5 gives 135, which formats as "02:15". A factor of 0 forces all six fields
                    // to zero.
                    if (ShftHolyOverTime != 0)
                    {
                        NormalOTmins = NormalOTmins * ShftHolyOverTime;
                        Spec_OTmins1 = Spec_OTmins1 * ShftHolyOverTime;
                        Spec_OTmins2 = Spec_OTmins2 * ShftHolyOverTime;
                        // Round-off is applied only after the multiplication. It is applied when
                        // the flag text is exactly "True" or "1"; any other spelling skips it.
                        if (inIsOTRoundOff == "True" || inIsOTRoundOff == "1")
                        {
                            NormalOTmins = OverTimeRoundOff(NormalOTmins, inShiftSettingsId, "True");
                            Spec_OTmins1 = OverTimeRoundOff(Spec_OTmins1, inShiftSettingsId, "True");
                            Spec_OTmins2 = OverTimeRoundOff(Spec_OTmins2, inShiftSettingsId, "True");
                        }
                        strNormalOT = TimeFormat(NormalOTmins);
                        strspecialOT1 = TimeFormat(Spec_OTmins1);
                        strspecialOT2 = TimeFormat(Spec_OTmins2);
                    }
                    else
                    {
                        strNormalOT = "00:00";
                        strspecialOT1 = "00:00";
                        strspecialOT2 = "00:00";
                        NormalOTmins = 0;
                        Spec_OTmins1 = 0;
                        Spec_OTmins2 = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure all six fields are reset to zero values, so a caller reading them
                // afterwards never sees figures from an earlier call.
                strNormalOT = "00:00";
                strspecialOT1 = "00:00";
                strspecialOT2 = "00:00";
                NormalOTmins = 0;
                Spec_OTmins1 = 0;
                Spec_OTmins2 = 0;
                WriteErrorToEventLog("DataProcess", "Function : GetOvertimeDetails(); FirstInDateTime : " + firstpunchTime.ToString() + "; LastOutDateTime : " + lastpunchtime.ToString() + "; CompanyID : " + companyID.ToString() + "; TotalOTMins : " + totalOT.ToString() + "; flag : " + flag + "; ShiftID : " + shiftID.ToString() + "; Error : " + ex.ToString());
            }
        }

        public void UpdateAttendanceLateIn(string EmployeeCodeID, DateTime Date, int intCompanyId)
        {
            try
            {
                OleDbParameter parEmployeeCodeID = new OleDbParameter("@EmployeeCodeId", EmployeeCodeID);
                OleDbParameter parDate = new OleDbParameter("@ShiftDate", Date);
                OleDbParameter parCompanyId = new OleDbParameter("@CompanyId", intCompanyId);

                // The date is placed first even though it is created second. The OleDb provider
                // binds parameters by position, so this array order, not the names, decides what
                // the procedure receives.
                OleDbParameter[] parOleParameter = new OleDbParameter[3] { parDate, parEmployeeCodeID, parCompanyId };
                objDatafunction.SP_Execute(parOleParameter, "PROC_TA_AttendanceUpdationBasedOnLateIn");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the absent-marking procedure for an off day or holiday, using the same positional
        /// order as UpdateAttendanceLateIn: date, employee code, then company id. Failures are
        /// rethrown to the caller.
        /// </summary>
        public void UpdateAttendanceAsAbsentOnOffAndHolidayDates(string EmployeeCodeID, DateTime Date, int intCompanyId)
        {
            try
            {
                OleDbParameter parEmployeeCodeID = new OleDbParameter("@EmployeeCodeId", EmployeeCodeID);
                OleDbParameter parDate = new OleDbParameter("@Date", Date);
                OleDbParameter parCompanyId = new OleDbParameter("@CompanyId", intCompanyId);
                OleDbParameter[] parOleParameter = new OleDbParameter[3] { parDate, parEmployeeCodeID, parCompanyId };
                objDatafunction.SP_Execute(parOleParameter, "Proc_TA_MarkAbsentForWeekoffHoliday");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the worked minutes, session attendance, defined hours and shift date to the
        /// allowance procedure. Failures are rethrown to the caller.
        /// </summary>
        public void CalculateDifferentAllowances(string EmployeeCodeID, DateTime Date, int shiftID, double TotalWorkingHoursMins, string fnAtttendance, string anAtttendance, DateTime definedHours)
        {
            try
            {
                OleDbParameter EmployeeCodeId = new OleDbParameter("@EmployeeCodeId", EmployeeCodeID);
                OleDbParameter ShiftID = new OleDbParameter("@ShiftID", shiftID);
                OleDbParameter TotalWorkingHoursMinss = new OleDbParameter("@TotalWorkingHoursMins", TotalWorkingHoursMins);
                OleDbParameter FNAtttendance = new OleDbParameter("@FNAtttendance", fnAtttendance);
                OleDbParameter ANAtttendance = new OleDbParameter("@ANAtttendance", anAtttendance);
                // Only the time of day of definedHours is used, converted to minutes; for example,
                // 08:30 becomes 510. Its date part is ignored.
                OleDbParameter DefinedWorkingHours = new OleDbParameter("@DefinedHours", (definedHours.Hour * 60) + definedHours.Minute);
                OleDbParameter shiftDate = new OleDbParameter("@shiftDate", Date);
                OleDbParameter[] parOleParameter = new OleDbParameter[7] { EmployeeCodeId, ShiftID, TotalWorkingHoursMinss, FNAtttendance, ANAtttendance, DefinedWorkingHours, shiftDate };
                objDatafunction.SP_Execute(parOleParameter, "Proc_TA_Calculate_Diff_Allowances");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Disposes the components container only when it exists and disposal is explicit, then
        /// lets ServiceBase release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates eventLog1 between BeginInit and EndInit. It then tells the service host that
        /// this service accepts power, session-change, pause/continue and shutdown notifications,
        /// and sets the service name.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog1 = new EventLog();
            ((ISupportInitialize)(this.eventLog1)).BeginInit();
            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.ServiceName = "TimeCheckDataProcessService";
            ((ISupportInitialize)(this.eventLog1)).EndInit();
        }
    }
}
