-- Procedures of the day's shift, calendar, leave and permission lookups (loaded after 01_schema.sql
-- and 02_pass.sql). Procedures the service calls through SP_ExecuteWithReturn / SP_ExecuteScalar
-- answer with a one-row SELECT whose first column is the int value.

DELIMITER //

-- Year-settings (leave/attendance year) row whose period contains the date. Column YearSettings_Id.
CREATE PROCEDURE Proc_Ta_GetYearSettingIdForService(IN p_dtmDate DATETIME)
BEGIN
    SELECT YearSettings_Id
    FROM TA_Tbl_YearSettings
    WHERE DATE(p_dtmDate) BETWEEN YearSettings_FromDate AND YearSettings_ToDate
    ORDER BY YearSettings_FromDate DESC
    LIMIT 1;
END //

-- The employee's LevelId (first column), by card code. The date arrives as 'yyyy-MM-dd' or as
-- 'MM/dd/yyyy h:mm:ss tt', hence VARCHAR; an employee has one level, so it does not narrow the result.
CREATE PROCEDURE Proc_Ta_GetLevelIdForService(IN p_inClk_EmpId VARCHAR(50), IN p_inClk_Date VARCHAR(40))
BEGIN
    SELECT e.LevelId
    FROM TA_Tbl_Employees e
    WHERE e.Employee_Code_Id = p_inClk_EmpId;
END //

-- The employee's shift on the date: 0 when no assignment covers the date, -1 when the date's weekday
-- is a weekly off of the employee's level, else the assigned ShiftId. p_COMPANYID is the level id the
-- caller resolved; the level is read from the employee row itself, so a stale caller value does no harm.
CREATE PROCEDURE Proc_TA_SelectShiftIdForService(IN p_EMPLOYEEAUTOID INT, IN p_DATE DATETIME, IN p_COMPANYID INT)
BEGIN
    DECLARE v_date DATE DEFAULT DATE(p_DATE);
    DECLARE v_shift INT DEFAULT 0;

    SET v_shift = COALESCE((
        SELECT es.ShiftId
        FROM TA_Tbl_EmployeeShifts es
        WHERE es.Employee_Id = p_EMPLOYEEAUTOID
          AND es.From_Date <= v_date
          AND (es.To_Date IS NULL OR es.To_Date >= v_date)
        ORDER BY es.From_Date DESC, es.EmployeeShift_Id DESC
        LIMIT 1), 0);

    IF v_shift <> 0 AND EXISTS (
        SELECT 1
        FROM TA_Tbl_Employees e
        JOIN TA_Tbl_WeeklyOffs w ON w.LevelId = e.LevelId
        WHERE e.Employee_Id = p_EMPLOYEEAUTOID
          AND w.WeekOff_Day = ELT(DAYOFWEEK(v_date), 'Sunday', 'Monday', 'Tuesday', 'Wednesday',
                                  'Thursday', 'Friday', 'Saturday')) THEN
        SET v_shift = -1;
    END IF;

    SELECT v_shift AS ShiftId;
END //

-- Shift master row; no row for -1 / 0. Times are stored as text 'hh:mm AM', durations 'HH:mm', flags BIT.
CREATE PROCEDURE Proc_TA_ShiftDetailsByIdForService(IN p_intShiftId INT)
BEGIN
    SELECT s.ShiftId, s.Shift_Name,
           s.Shift_StartTime, s.Shift_EndTime,
           s.Shift_FirstHalf_EndTime, s.Shift_SecondHalf_StartTime,
           s.Shift_BreakStartTime1, s.Shift_BreakEndTime1,
           s.Shift_BreakStartTime2, s.Shift_BreakEndTime2,
           s.Shift_BreakStartTime3, s.Shift_BreakEndTime3,
           s.Shift_TotalWorkingHours, s.Shift_FirstHalfWorkingHours, s.Shift_SecondHalfWorkingHours,
           s.Shift_GraceInTime, s.Shift_GraceOutTime,
           s.Shift_WorkingDay_OverTime, s.Shift_MinTimeOT, s.Shift_MaxTimeOT,
           s.ShiftType, s.isStraightShift, s.BreakMins, s.`24HrsShift`
    FROM TA_Tbl_Shifts s
    WHERE s.ShiftId = p_intShiftId;
END //

-- Additional weekly-off definitions (weekday + week of month) of the card's level; the caller
-- matches them against the date.
CREATE PROCEDURE Proc_Ta_CheckAdditionalWeekOffForService(IN p_SwipeCardNo VARCHAR(50), IN p_dtmDate DATETIME)
BEGIN
    SELECT a.Addl_WeekOff_Day, a.Addl_WeekOff_Week
    FROM TA_Tbl_Employees e
    JOIN TA_Tbl_AdditionalWeekOffs a ON a.LevelId = e.LevelId
    WHERE e.Employee_Code_Id = p_SwipeCardNo
    ORDER BY a.AddlWeekOff_Id;
END //

-- Number of holidays of the type on the date ('yyyy-MM-dd') that apply to the employee's level.
CREATE PROCEDURE Proc_TA_CheckHolidayForService(IN p_FromDate VARCHAR(40), IN p_HolidayType VARCHAR(10),
                                                IN p_EmployeeAutoId INT)
BEGIN
    CALL Proc_TA_CheckHolidayBasedOnLevel(p_FromDate, p_FromDate, p_HolidayType, p_EmployeeAutoId);
END //

-- Number of holidays of the type between the two dates ('yyyy-MM-dd') that apply to the employee's level.
CREATE PROCEDURE Proc_TA_CheckHolidayBasedOnLevel(IN p_FromDate VARCHAR(40), IN p_ToDate VARCHAR(40),
                                                  IN p_HolidayType VARCHAR(10), IN p_EmployeeAutoId INT)
BEGIN
    SELECT COUNT(DISTINCT h.Holiday_Id) AS HolidayCount
    FROM TA_Tbl_Employees e
    JOIN TA_Tbl_HolidayLevels hl ON hl.LevelId = e.LevelId
    JOIN TA_Tbl_Holidays h ON h.Holiday_Id = hl.Holiday_Id
    WHERE e.Employee_Id = p_EmployeeAutoId
      AND h.Holiday_Type = p_HolidayType
      AND h.IsDeleted = 0
      AND h.Holiday_Date BETWEEN CAST(p_FromDate AS DATE) AND CAST(p_ToDate AS DATE);
END //

-- The card's approved leave applications whose From..To range covers the date.
CREATE PROCEDURE Proc_Ta_SelectLeaveDetailsForService(IN p_inEmployee_Code_Id VARCHAR(50), IN p_dtmDate DATETIME)
BEGIN
    SELECT l.Leave_Id, l.Leave_FromDate, l.Leave_ToDate, l.Leave_SessionFrom, l.Leave_SessionTo,
           l.Type, l.LeaveType_id
    FROM TA_Tbl_Employees e
    JOIN TA_Tbl_LeaveApplications l ON l.Employee_Id = e.Employee_Id
    WHERE e.Employee_Code_Id = p_inEmployee_Code_Id
      AND l.IsApproved = 1
      AND DATE(p_dtmDate) BETWEEN l.Leave_FromDate AND l.Leave_ToDate
    ORDER BY l.Leave_FromDate, l.Leave_Id;
END //

-- Leave-type code (e.g. 'CL') of a leave type id.
CREATE PROCEDURE Proc_Ta_GetLeaveTypeForservice(IN p_inLeaveTypeId BIGINT)
BEGIN
    SELECT lt.LeaveType, lt.LeaveType_Name
    FROM TA_Tbl_LeaveTypes lt
    WHERE lt.LeaveType_id = p_inLeaveTypeId;
END //

-- The card's approved permission on the date: full from/to date-times and hours as 'HH:mm'.
CREATE PROCEDURE Proc_Ta_GettingPermissionDetailsForService(IN p_inEmployee_Code_Id VARCHAR(50), IN p_dtmDate DATETIME)
BEGIN
    SELECT p.Permission_Id, p.Permission_FromTime, p.Permission_ToTime, p.No_Of_Hours
    FROM TA_Tbl_Employees e
    JOIN TA_Tbl_Permissions p ON p.Employee_Id = e.Employee_Id
    WHERE e.Employee_Code_Id = p_inEmployee_Code_Id
      AND p.IsApproved = 1
      AND p.Permission_Date = DATE(p_dtmDate)
    ORDER BY p.Permission_FromTime
    LIMIT 1;
END //

DELIMITER ;
