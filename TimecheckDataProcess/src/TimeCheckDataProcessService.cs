/*
 * A Windows service that runs one processing pass every three minutes over every company returned
 * by Proc_Ta_GettingCompanyDetailsForService. Each pass sets an en-US culture, re-reads the
 * decrypted licence package version and then handles one company at a time. For each company it
 * stores the overtime approval status and the company id in fields. ProcessData then loads the
 * company's shift settings and sends each unprocessed attendance row to either the flexible-hours
 * or the non-flexible-hours calculation. The timer is stopped while a pass runs and restarted
 * afterwards unless OnStop has set blnStopped, and errors go to a custom event log.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ServiceProcess;
using System.Timers;
using TimecheckDataProcess;
using Cryptographys;
using System.ComponentModel;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        /// <summary>
        /// Created in the constructor but only started in OnStart, so no pass runs before the
        /// service starts; its Elapsed handler runs on a thread-pool thread.
        /// </summary>
        public System.Timers.Timer timer;
        /// <summary>
        /// Set by OnStop and read in the finally block of timer_Elapsed, so a pass still running
        /// when the service stops does not start the timer again.
        /// </summary>
        bool blnStopped;
        DataFunction objDatafunction = new DataFunction();
        string gstrCompanyId;
        /// <summary>
        /// Company of the current pass of the loop in timer_Elapsed; ProcessData reads this field
        /// for its shift-settings query, so it must be assigned before ProcessData is called.
        /// </summary>
        int gintCompanyId;
        /// <summary>
        /// Reset at the start of each ProcessData call, then filled from MonthClosure_EndDate, or
        /// with today's date as yyyy-MM-dd when the company has no settings row.
        /// </summary>
        string gstrDefaultMonthClosureDate = string.Empty;

        DateTime dtmPermissionFromDateTime;
        DateTime dtmPermissionToDateTime;
        /// <summary>
        /// Holds "Approved" or an empty string, refreshed for each company before ProcessData runs.
        /// </summary>
        string gStrOverTimeStatus = string.Empty;

        DataTable dtPermission = new DataTable();
        DataTable dtPermissionEndtime = new DataTable();

        string strLeaveDay = string.Empty;
        string PackageVersion = string.Empty;
        /// <summary>
        /// Parts of the decrypted version split on '.', so a version such as 4.1.2 gives three
        /// parts; if the licence query returns no rows, the values from the previous pass remain.
        /// </summary>
        string[] strPackageID;

        string strspecialOT1 = "00:00";
        string strspecialOT2 = "00:00";
        string strNormalOT = "00:00";
        double NormalOTmins  = 0;
        double Spec_OTmins1 = 0;
        double Spec_OTmins2 = 0;

        private System.ComponentModel.IContainer components;
        private System.Diagnostics.EventLog eventLog1;

        public TimeCheckDataProcessService()
        {
            InitializeComponent();

            timer = new System.Timers.Timer();
            timer.Interval = 180000; //3 Mins.

            timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);

            // CreateEventSource throws if the source is already registered, so the check comes
            // first; registering a source needs administrative rights.
            if (!System.Diagnostics.EventLog.SourceExists("TC4.1DataProcessLogSource"))
            {
                System.Diagnostics.EventLog.CreateEventSource("TC4.1DataProcessLogSource", "TC4.1DataProcessLog");
            }

            // eventLog1 comes from InitializeComponent and is pointed at the custom log here,
            // while WriteErrorToEventLog writes through the static EventLog.WriteEntry instead.
            eventLog1.Source = "TC4.1DataProcessLogSource";
            eventLog1.Log = "TC4.1DataProcessLog";
        }       

        #region WriteErrorToEventlog

        /// <summary>
        /// Prefixes the message with the caller's source file and line, which are only filled when
        /// debug symbols are available; otherwise the file is empty and the line is 0. That line
        /// number is also used as the event ID.
        /// </summary>
        public void WriteErrorToEventLog(string applicationName, string msg)
        {
            // Frame 1 is the method that called WriteErrorToEventLog, not this method itself.
            System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(1, true);
            int intlineNo = stackFrame.GetFileLineNumber();

            string strMessage = stackFrame.GetFileName() + "\r\n";
            strMessage = strMessage + "Line: " + intlineNo.ToString() + "\r\n";
            strMessage += msg;

            if (!System.Diagnostics.EventLog.SourceExists("TC4.1DataProcessLogSource"))
            {
                System.Diagnostics.EventLog.CreateEventSource("TC4.1DataProcessLogSource", "TC4.1DataProcessLog");
            }

            System.Diagnostics.EventLog.WriteEntry("TC4.1DataProcessLogSource", strMessage, System.Diagnostics.EventLogEntryType.Error, intlineNo);
        }
        #endregion

        protected override void OnStart(string[] args)
        {
            // Cleared before the timer starts so that a service started again after a stop is not
            // blocked by the earlier flag.
            blnStopped = false;
            timer.Start();
        }

        protected override void OnStop()
        {
            // The flag is set before the timer stops so that a pass in progress sees it in its
            // finally block and leaves the timer stopped.
            blnStopped = true;
            timer.Stop();
        }

        #region getPackageDetails
        /// <summary>
        /// Only the first licence row is read; its PackageVersion value is decrypted before it is
        /// split.
        /// </summary>
        private void getPackageDetails()
        {
            DataTable dtPackageDetails = new DataTable();

            dtPackageDetails = objDatafunction.ExeQuery("Proc_TA_SelectTA_Tbl_LIC_Details", "TA_Tbl_LIC_Details");
            if (dtPackageDetails.Rows.Count > 0)
            {
                PackageVersion = Cryptography.Decrypt(Convert.ToString(dtPackageDetails.Rows[0]["PackageVersion"]));
                strPackageID = PackageVersion.Split('.');
            }
        }

        #endregion

        private void timer_Elapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                // Stopping the timer here and restarting it in the finally block keeps runs from
                // overlapping. The next run then starts three minutes after this one ends, even
                // when this one fails, unless the service was stopped meanwhile.
                timer.Stop();

                // Forces month-first short dates on this thread, so date text built or parsed
                // during the pass uses MM/dd/yyyy whatever the server's regional settings are; it
                // is set on every pass because pool threads can differ between passes.
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-us");
                culture.DateTimeFormat.ShortDatePattern = "MM/dd/yyyy";
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                getPackageDetails();

                DataTable dtCompanyDetails = new DataTable();
                dtCompanyDetails = objDatafunction.SelectCompanyDetails("Proc_Ta_GettingCompanyDetailsForService");

                // ProcessData and GetOverTimeApprovalStatus catch their own exceptions, so one
                // company's failure does not stop later companies. A bad CompanyId value would
                // throw here and end the whole pass.
                foreach (DataRow dr in dtCompanyDetails.Rows)
                {
                    gintCompanyId = Convert.ToInt32(dr["CompanyId"]);
                    // The status is kept in a field rather than passed to ProcessData.
                    gStrOverTimeStatus = GetOverTimeApprovalStatus(gintCompanyId, "OTApproval");  
                    ProcessData(gintCompanyId);
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : Timer_Elapsed(Proc.Name:Proc_Ta_GettingCompanyDetailsForService)\r\n"+ex.ToString());
            }
            finally
            {
                if (!blnStopped)
                    timer.Start();
            }
        }

        #region GetOverTimeApprovalStatus

        /// <summary>
        /// Returns "Approved" when the company has no row or when the strModule column is false; it
        /// returns an empty string when the column is true or the query or conversion fails. For
        /// example, OTApproval = false gives "Approved", and a DBNull value throws
        /// InvalidCastException, which is caught and gives an empty string.
        /// </summary>
        public string GetOverTimeApprovalStatus(int intCompanyId, string strModule)
        {
            DataTable dtOverTimeApprovalDetails = new DataTable();
            string strStatus = string.Empty;
            try
            {
                OleDbParameter pCompanyid = new OleDbParameter("@CompanyId", intCompanyId);

                OleDbParameter[] sparams = new OleDbParameter[1];
                sparams[0] = pCompanyid;

                dtOverTimeApprovalDetails = objDatafunction.SelectDatas(sparams, "Proc_Ta_GetOverTimeApprovalStatusForService");


                if (dtOverTimeApprovalDetails.Rows.Count > 0)
                {
                    if (Convert.ToBoolean(dtOverTimeApprovalDetails.Rows[0][strModule]) == false)
                    {
                        strStatus = "Approved";
                    }
                }
                else
                {
                    strStatus = "Approved";
                }

            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : GetOverTimeApprovalStatus(Proc.Name:Proc_Ta_GetOverTimeApprovalStatusForService(" + intCompanyId.ToString() + ")\r\n"+" Error : " + ex.ToString());
            }
            return strStatus;
        }
        #endregion

        #region ProcessData

        /// <summary>
        /// Reads one company's shift settings into locals, prepares the process tables and reads
        /// that company's unprocessed rows. Each row goes through exactly one calculation. If a row
        /// fails, it is passed to the skip procedure with its error text and the method returns, so
        /// the company's later rows and UpdateBLLeave are left for a following pass. UpdateBLLeave
        /// runs only after every row has succeeded.
        /// </summary>
        private void ProcessData(int company_Id)
        {
            try
            {
                // These defaults stay in force when the settings row is missing or a column is
                // null or empty.
                string isFlexible = "False";
                string isHalf = "False";
                long shiftId = 0;
                int flexiFlag = 0;
                int earlyEntry = 0;
                int earlyExit = 0;
                int lateEntry = 0;
                int lateExit = 0;
                DataTable dtBasicDetails = new DataTable();
                string otoption = string.Empty;
                string OTRoundoffEnable = string.Empty;
                double weekOffOT = 0;
                double holidayOT = 0;

                gstrDefaultMonthClosureDate = String.Empty;
                ///-----------------Get All Basic Shift Settings Details-----------------//
                OleDbParameter pCompanyId = new OleDbParameter("@CompanyId", gintCompanyId);
                OleDbParameter[] Sparams = new OleDbParameter[1];
                Sparams[0] = pCompanyId;

                dtBasicDetails = objDatafunction.SelectDatas(Sparams, "Proc_Ta_GetBasicShiftSettingDetailsForService");

                if (dtBasicDetails.Rows.Count > 0)
                {
                    // Convert.ToString turns DBNull into an empty string, so a null closure date
                    // is stored as empty and not replaced by today's date.
                    gstrDefaultMonthClosureDate = Convert.ToString(dtBasicDetails.Rows[0]["MonthClosure_EndDate"]);
                    ///Flexible Hours Check
                    if (dtBasicDetails.Rows[0]["IsFlexible"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["IsFlexible"]) != string.Empty)
                    {
                        isFlexible = Convert.ToString(dtBasicDetails.Rows[0]["IsFlexible"]);
                        // FlexibleFlag is read only when IsFlexible has the exact text "True",
                        // which is what Convert.ToString gives for a true bit column.
                        if ((isFlexible == "True") && dtBasicDetails.Rows[0]["FlexibleFlag"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["FlexibleFlag"]) != string.Empty)
                        {
                            // int.Parse throws on non-numeric text, which ends ProcessData for
                            // this company through the outer catch.
                            flexiFlag = int.Parse(Convert.ToString(dtBasicDetails.Rows[0]["FlexibleFlag"]));
                        }
                    }

                    //Half Day Check
                    if (dtBasicDetails.Rows[0]["HalfDayAttendance"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["HalfDayAttendance"]) != string.Empty)
                    {
                        isHalf = Convert.ToString(dtBasicDetails.Rows[0]["HalfDayAttendance"]);
                    }
                    //HalfWeekOff OT Calc


                    if (dtBasicDetails.Rows[0]["WeekOffOT"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["WeekOffOT"]) != string.Empty)
                    {
                        weekOffOT = Convert.ToDouble(dtBasicDetails.Rows[0]["WeekOffOT"]);
                    }
                    else
                    {
                        weekOffOT = 0;
                    }

                    //HalfHoliday OT Calc
                    if (dtBasicDetails.Rows[0]["HolidayOT"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["HolidayOT"]) != string.Empty)
                    {
                        holidayOT = Convert.ToDouble(dtBasicDetails.Rows[0]["HolidayOT"]);
                    }
                    else
                    {
                        holidayOT = 0;
                    }

                    if (dtBasicDetails.Rows[0]["otOption"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["otOption"]) != string.Empty)
                    {
                        otoption = Convert.ToString(dtBasicDetails.Rows[0]["otOption"]);
                    }

                    if (dtBasicDetails.Rows[0]["ShiftSettingId"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["ShiftSettingId"]) != string.Empty)
                    {
                        shiftId = long.Parse(Convert.ToString(dtBasicDetails.Rows[0]["ShiftSettingId"]));
                    }

                    if (dtBasicDetails.Rows[0]["OTRoundoffEnable"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["OTRoundoffEnable"]) != string.Empty)
                    {
                        OTRoundoffEnable = Convert.ToString(dtBasicDetails.Rows[0]["OTRoundoffEnable"]);
                    }
                    
                    if (dtBasicDetails.Rows[0]["LateExit"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["LateExit"]) != string.Empty)
                    {
                        // Convert.ToInt16 throws OverflowException for values outside the short
                        // range; the exception reaches the outer catch.
                        lateExit = Convert.ToInt16(dtBasicDetails.Rows[0]["LateExit"]);
                    }

                    if (dtBasicDetails.Rows[0]["EarlyExit"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["EarlyExit"]) != string.Empty)
                    {
                        earlyExit = Convert.ToInt16(dtBasicDetails.Rows[0]["EarlyExit"]);
                    }

                    if (dtBasicDetails.Rows[0]["LateEntry"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["LateEntry"]) != string.Empty)
                    {
                        lateEntry = Convert.ToInt16(dtBasicDetails.Rows[0]["LateEntry"]);
                    }
                    if (dtBasicDetails.Rows[0]["EarlyEntry"] != DBNull.Value && Convert.ToString(dtBasicDetails.Rows[0]["EarlyEntry"]) != string.Empty)
                    {
                        earlyEntry = Convert.ToInt16(dtBasicDetails.Rows[0]["EarlyEntry"]);
                    }
                }
                else
                {
                    // Without a settings row, every other setting keeps its default of "False", 0
                    // or empty.
                    gstrDefaultMonthClosureDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                }

                FillTempProcessTable();
                FillMissedOutEmployees();

                DataTable dtUnProcessedData = new DataTable();
                OleDbParameter pCompanyid = new OleDbParameter("@CompanyId", company_Id);
                OleDbParameter[] Sparam = new OleDbParameter[1];
                Sparam[0] = pCompanyid;
                dtUnProcessedData = objDatafunction.SelectDatas(Sparam, "Proc_Ta_GettingUnProcessedDataForService");
                // Each row is one Process_Rec_ID for one employee and date.
                foreach (DataRow dr in dtUnProcessedData.Rows)
                {

                    bool AllowFlexible = false;
                    string empIsFlexible = "False";
                    string empIsOTEligible = "False";
                    string empIsCompOffEligible = "False";
                    if (dr["IsFlexible"] != DBNull.Value && Convert.ToString(dr["IsFlexible"]) != string.Empty)
                    {
                        empIsFlexible = Convert.ToString(dr["IsFlexible"]);
                    }
                    // Flexible handling needs both the company setting and the employee flag to be
                    // "True", and AllowFlexibleHours then decides using flexiFlag. For example,
                    // company "True" with employee "False" leaves AllowFlexible false and takes
                    // the non-flexible path.
                    if (isFlexible == "True" && empIsFlexible == "True")
                    {
                        AllowFlexible = AllowFlexibleHours(flexiFlag, empIsFlexible);
                    }

                    if (dr["OT_Eligible"] != DBNull.Value && Convert.ToString(dr["OT_Eligible"]) != string.Empty)
                    {
                        empIsOTEligible = Convert.ToString(dr["OT_Eligible"]);
                    }
                    if (dr["CompOff_Eligible"] != DBNull.Value && Convert.ToString(dr["CompOff_Eligible"]) != string.Empty)
                    {
                        empIsCompOffEligible = Convert.ToString(dr["CompOff_Eligible"]);
                    }

                    string empLevelId = string.Empty;
                    if (dr["LevelId"] != DBNull.Value && Convert.ToString(dr["LevelId"]) != string.Empty)
                    {
                        empLevelId = Convert.ToString(dr["LevelId"]);
                    }

                    if (AllowFlexible == false)
                    {
                        try
                        {
                            NonFlexibleHoursCalculation(long.Parse(Convert.ToString(dr["Process_Rec_ID"])), int.Parse(Convert.ToString(dr["Employee_Id"])), Convert.ToString(dr["Employee_Code_Id"]), Convert.ToString(dr["Date"]), Convert.ToString(dr["InTime"]), empIsOTEligible, Convert.ToString(dr["Status"]), weekOffOT, holidayOT, otoption, shiftId, OTRoundoffEnable, empLevelId, empIsCompOffEligible, earlyEntry, lateExit);
                            // This continue stops a row that went through the non-flexible
                            // calculation from also reaching FlexibleHoursCalculation below.
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // Single quotes are removed from the message before it is passed to
                            // the skip procedure.
                            string strErrorMmessage = ex.Message.Replace("'", "");
                            OleDbParameter pProcessRecid = new OleDbParameter("@Process_Rec_ID", long.Parse(Convert.ToString(dr["Process_Rec_ID"])));
                            OleDbParameter pErrorMessage = new OleDbParameter("@errorMessage", strErrorMmessage);
                            OleDbParameter[] param = new OleDbParameter[2];
                            param[0] = pProcessRecid;
                            param[1] = pErrorMessage;
                            objDatafunction.SP_Execute(param, "Proc_Ta_SkipErroredDataForService");
                            WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(); ProcessRecID : " + dr["Process_Rec_ID"].ToString() + "; EmployeeId : " + dr["Employee_Id"].ToString() + "; Date : " + dr["Date"].ToString()+"; Error : "+ex.ToString());
                            // Leaves ProcessData entirely, so the remaining rows of this company
                            // and UpdateBLLeave wait for a later pass, and timer_Elapsed moves on
                            // to the next company.
                            return;
                        }
                    }
                    try
                    {
                        // Unlike the non-flexible call, this call also receives isHalf, lateEntry
                        // and earlyExit.
                        FlexibleHoursCalculation(long.Parse(Convert.ToString(dr["Process_Rec_ID"])), int.Parse(Convert.ToString(dr["Employee_Id"])), Convert.ToString(dr["Employee_Code_Id"]), Convert.ToString(dr["Date"]), Convert.ToString(dr["InTime"]), empIsOTEligible, Convert.ToString(dr["Status"]), weekOffOT, holidayOT, otoption, shiftId, OTRoundoffEnable, isHalf, empLevelId, empIsCompOffEligible, lateEntry, earlyExit, earlyEntry, lateExit);
                    }
                    catch (Exception ex)
                    {
                        // A failure is handled the same way as on the non-flexible path: the row
                        // goes to the skip procedure, the error is logged and the method returns.
                        string strErrorMmessage = ex.Message.Replace("'", "");
                        OleDbParameter pProcessRecid = new OleDbParameter("@Process_Rec_ID", long.Parse(Convert.ToString(dr["Process_Rec_ID"])));
                        OleDbParameter pErrorMessage = new OleDbParameter("@errorMessage", strErrorMmessage);
                        OleDbParameter[] param = new OleDbParameter[2];
                        param[0] = pProcessRecid;
                        param[1] = pErrorMessage;
                        objDatafunction.SP_Execute(param, "Proc_Ta_SkipErroredDataForService");
                        WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(); ProcessRecID : " + dr["Process_Rec_ID"].ToString() + "; EmployeeId : " + dr["Employee_Id"].ToString() + "; Date : " + dr["Date"].ToString()+"; Error : "+ex.ToString());
                        return;
                    }
                }

                //----Update BL for All
                UpdateBLLeave();
            }
            catch (Exception ex)
            {
                // Catches failures in the settings query, the setting conversions, the preparation
                // steps, the unprocessed-data query and UpdateBLLeave; after logging, the loop in
                // timer_Elapsed continues with the next company.
                WriteErrorToEventLog("DataProcess", "Function : ProcessData"+ex.ToString());
            }
        }

        #endregion
    }
}
