-- Procedures of the day's punches, breaks, lunch, overtime and the after-day rules (late-in,
-- weekly-off/holiday sandwich, bonus leave). Loaded after 01_schema.sql, 02_pass.sql, 03_shift_day.sql.
-- Procedures the service calls through SP_ExecuteWithReturn answer with a one-row SELECT whose first
-- column is the int value. Dates sent as text arrive as 'yyyy-MM-dd'. A TA_Tbl_ClockDetails row is
-- one in/out pair; Clk_Date is the shift date it belongs to (an out punch may fall on the next day).

DELIMITER //

-- Minutes between consecutive punch pairs of the card on the date (out of one pair to the in of the
-- next), seconds dropped. A gap from an 'In Duty' out punch to an 'Out Duty' in punch is official
-- duty, not a break. Used by Proc_Ta_TotalBreakHours and Proc_Ta_ToGetLunchHours.
CREATE FUNCTION Fn_Ta_PunchBreakMins(p_EmpCode VARCHAR(50), p_Date DATE) RETURNS INT
READS SQL DATA
BEGIN
    RETURN (
        SELECT COALESCE(SUM(GREATEST(0, TIMESTAMPDIFF(MINUTE, g.PrevOut, g.ThisIn))), 0)
        FROM (
            SELECT DATE_FORMAT(c.Clk_InDate, '%Y-%m-%d %H:%i:00') AS ThisIn,
                   c.Clk_InPunchType AS InType,
                   LAG(DATE_FORMAT(c.Clk_OutDate, '%Y-%m-%d %H:%i:00')) OVER (ORDER BY c.Clk_Id) AS PrevOut,
                   LAG(c.Clk_OutPunchType) OVER (ORDER BY c.Clk_Id) AS PrevOutType
            FROM TA_Tbl_ClockDetails c
            WHERE c.Clk_EmpId = p_EmpCode AND c.Clk_Date = p_Date AND c.IsVoid = 0
        ) g
        WHERE g.ThisIn IS NOT NULL AND g.PrevOut IS NOT NULL
          AND NOT (COALESCE(g.PrevOutType, '') = 'In Duty' AND COALESCE(g.InType, '') = 'Out Duty'));
END //

-- First (earliest) valid in punch of the card on the date, as DATETIME, column FirstIn (NULL: none).
CREATE PROCEDURE Proc_Ta_GetFirstInDetailsForService(IN p_inSwipeCardNo VARCHAR(50), IN p_inDate VARCHAR(40))
BEGIN
    SELECT MIN(c.Clk_InDate) AS FirstIn
    FROM TA_Tbl_ClockDetails c
    WHERE c.Clk_EmpId = p_inSwipeCardNo
      AND c.Clk_Date = CAST(p_inDate AS DATE)
      AND c.IsVoid = 0
      AND c.Clk_InDate IS NOT NULL;
END //

-- Punch type of that first in punch, returned under the column name FirstIn (the caller reads it so).
CREATE PROCEDURE Proc_Ta_GetFirstInPunchTypeForService(IN p_inSwipeCardNo VARCHAR(50), IN p_inDate VARCHAR(40))
BEGIN
    SELECT c.Clk_InPunchType AS FirstIn
    FROM TA_Tbl_ClockDetails c
    WHERE c.Clk_EmpId = p_inSwipeCardNo
      AND c.Clk_Date = CAST(p_inDate AS DATE)
      AND c.IsVoid = 0
      AND c.Clk_InDate IS NOT NULL
    ORDER BY c.Clk_InDate, c.Clk_Id
    LIMIT 1;
END //

-- Last (latest) valid out punch of the pairs of the shift date, as DATETIME, column LastOut; it may be
-- on the next day for a shift past midnight, since the pair carries the shift date in Clk_Date.
-- p_CompanyId (the level id, as text) and p_intShiftId are received in their positions; the pair
-- already belongs to the shift date, so they do not narrow the result.
CREATE PROCEDURE Proc_Ta_GetLastOutForServiceDataProcess(IN p_Employeecode VARCHAR(50), IN p_Date VARCHAR(40),
                                                         IN p_CompanyId VARCHAR(20), IN p_intShiftId INT)
BEGIN
    SELECT MAX(c.Clk_OutDate) AS LastOut
    FROM TA_Tbl_ClockDetails c
    WHERE c.Clk_EmpId = p_Employeecode
      AND c.Clk_Date = CAST(p_Date AS DATE)
      AND c.IsVoid = 0
      AND c.Clk_OutDate IS NOT NULL;
END //

-- Break minutes taken between the punch pairs of the card on the date (the "return value").
CREATE PROCEDURE Proc_Ta_TotalBreakHours(IN p_clk_empid VARCHAR(50), IN p_clk_date VARCHAR(40))
BEGIN
    SELECT Fn_Ta_PunchBreakMins(p_clk_empid, CAST(p_clk_date AS DATE)) AS BreakMins;
END //

-- Lunch minutes to deduct (the "return value"). On a weekly off (shift -1 or none), an additional
-- weekly off, or a holiday of the employee's level: the company's WeekOffLunchMins. On a working
-- shift: the shift's lunch (break 2); when the shift takes its breaks from the punches (ShiftType 0),
-- the break minutes already deducted from the punches are taken off it, so a punched lunch is not
-- deducted twice.
CREATE PROCEDURE Proc_Ta_ToGetLunchHours(IN p_EmployeeCodeId VARCHAR(50), IN p_Clockdate VARCHAR(40),
                                         IN p_ShiftId INT, IN p_levelid VARCHAR(20), IN p_addWeekOff INT)
BEGIN
    DECLARE v_date DATE DEFAULT CAST(p_Clockdate AS DATE);
    DECLARE v_level INT;
    DECLARE v_company INT;
    DECLARE v_lunch INT DEFAULT 0;
    DECLARE v_start TIME;
    DECLARE v_end TIME;
    DECLARE v_fromPunches INT DEFAULT 0;

    SET v_level = COALESCE(IF(p_levelid REGEXP '^[0-9]+$', CAST(p_levelid AS SIGNED), NULL),
                           (SELECT LevelId FROM TA_Tbl_Employees WHERE Employee_Code_Id = p_EmployeeCodeId));

    IF COALESCE(p_ShiftId, 0) <= 0 OR COALESCE(p_addWeekOff, 0) = 1 OR EXISTS (
        SELECT 1
        FROM TA_Tbl_Employees e
        JOIN TA_Tbl_HolidayLevels hl ON hl.LevelId = e.LevelId
        JOIN TA_Tbl_Holidays h ON h.Holiday_Id = hl.Holiday_Id
        WHERE e.Employee_Code_Id = p_EmployeeCodeId AND h.Holiday_Type = 'G'
          AND h.IsDeleted = 0 AND h.Holiday_Date = v_date) THEN
        -- the company is the root of the level tree
        SET v_company = (
            WITH RECURSIVE up (LevelId, ParentId, Depth) AS (
                SELECT LevelId, ParentId, 0 FROM TA_Tbl_Levels WHERE LevelId = v_level
                UNION ALL
                SELECT l.LevelId, l.ParentId, up.Depth + 1
                FROM TA_Tbl_Levels l JOIN up ON l.LevelId = up.ParentId
                WHERE up.Depth < 100)
            SELECT LevelId FROM up WHERE COALESCE(ParentId, 0) = 0 LIMIT 1);
        SET v_lunch = COALESCE((SELECT WeekOffLunchMins FROM TA_Tbl_BasicShiftSettings
                                WHERE CompanyId = v_company), 0);
    ELSE
        SET v_start = (SELECT STR_TO_DATE(NULLIF(Shift_BreakStartTime2, '00:00'), '%h:%i %p')
                       FROM TA_Tbl_Shifts WHERE ShiftId = p_ShiftId);
        SET v_end = (SELECT STR_TO_DATE(NULLIF(Shift_BreakEndTime2, '00:00'), '%h:%i %p')
                     FROM TA_Tbl_Shifts WHERE ShiftId = p_ShiftId);
        SET v_fromPunches = COALESCE((SELECT IF(ShiftType = 0, 1, 0) FROM TA_Tbl_Shifts WHERE ShiftId = p_ShiftId), 0);
        IF v_start IS NOT NULL AND v_end IS NOT NULL THEN
            SET v_lunch = TIME_TO_SEC(TIMEDIFF(v_end, v_start)) DIV 60;
            IF v_lunch < 0 THEN
                SET v_lunch = v_lunch + 1440;
            END IF;
            IF v_fromPunches = 1 THEN
                SET v_lunch = GREATEST(0, v_lunch - Fn_Ta_PunchBreakMins(p_EmployeeCodeId, v_date));
            END IF;
        END IF;
    END IF;

    SELECT v_lunch AS LunchMins;
END //

-- Overtime minutes rounded by the slab of the shift setting that holds them; unchanged when no slab
-- holds them or round-off is not asked for. Always one row.
CREATE PROCEDURE Proc_Ta_GettingOTRoundOffValuesForService(IN p_inShiftSettingId BIGINT, IN p_inOvertimeMins DOUBLE,
                                                           IN p_inIsOTRoundOff VARCHAR(10))
BEGIN
    SELECT CAST(COALESCE(
               (SELECT r.RoundOff_Mins
                FROM TA_Tbl_OTRoundOffSettings r
                WHERE r.ShiftSettingId = p_inShiftSettingId
                  AND p_inIsOTRoundOff IN ('True', '1')
                  AND p_inOvertimeMins BETWEEN r.From_Mins AND r.To_Mins
                ORDER BY r.From_Mins
                LIMIT 1),
               p_inOvertimeMins, 0) AS DOUBLE) AS RoundedOff;
END //

-- Splits the overtime minutes into Normal, Special1 and Special2 (always one row, never NULL).
-- The overtime period is the whole day's work on a weekly off/holiday (flag 'WH'), else the last
-- p_TotalOTMins minutes before the last out. Minutes of that period inside the company's special
-- band 1 / band 2 (time-of-day windows, possibly past midnight) are Special1 / Special2, capped so
-- that the three add up to p_TotalOTMins; the rest is Normal.
CREATE PROCEDURE CalculateSpecialOvertimeOnWeeklyAndHolidays(IN p_FirstInDateTime DATETIME, IN p_LastOutDateTime DATETIME,
                                                             IN p_CompanyID INT, IN p_TotalOTMins DOUBLE,
                                                             IN p_flag VARCHAR(10), IN p_ShiftID INT,
                                                             IN p_ShiftDate DATETIME)
BEGIN
    DECLARE v_total DOUBLE DEFAULT GREATEST(COALESCE(p_TotalOTMins, 0), 0);
    DECLARE v_base DATE DEFAULT COALESCE(DATE(p_ShiftDate), DATE(p_FirstInDateTime));
    DECLARE v_from DATETIME DEFAULT p_FirstInDateTime;
    DECLARE v_to DATETIME DEFAULT p_LastOutDateTime;
    DECLARE v_s1 DOUBLE DEFAULT 0;
    DECLARE v_s2 DOUBLE DEFAULT 0;

    IF COALESCE(p_flag, '') <> 'WH' THEN
        SET v_from = GREATEST(p_FirstInDateTime, p_LastOutDateTime - INTERVAL ROUND(v_total * 60) SECOND);
    END IF;

    IF v_from IS NOT NULL AND v_to IS NOT NULL AND v_to > v_from THEN
        SELECT COALESCE(SUM(GREATEST(0, TIMESTAMPDIFF(SECOND, GREATEST(v_from, b.S1From), LEAST(v_to, b.S1To)))), 0) / 60,
               COALESCE(SUM(GREATEST(0, TIMESTAMPDIFF(SECOND, GREATEST(v_from, b.S2From), LEAST(v_to, b.S2To)))), 0) / 60
        INTO v_s1, v_s2
        FROM (
            SELECT TIMESTAMP(v_base + INTERVAL d.n DAY, s.Special1_FromTime) AS S1From,
                   TIMESTAMP(v_base + INTERVAL (d.n + IF(s.Special1_ToTime <= s.Special1_FromTime, 1, 0)) DAY,
                             s.Special1_ToTime) AS S1To,
                   TIMESTAMP(v_base + INTERVAL d.n DAY, s.Special2_FromTime) AS S2From,
                   TIMESTAMP(v_base + INTERVAL (d.n + IF(s.Special2_ToTime <= s.Special2_FromTime, 1, 0)) DAY,
                             s.Special2_ToTime) AS S2To
            FROM TA_Tbl_SpecialOTSettings s
            CROSS JOIN (SELECT -1 AS n UNION ALL SELECT 0 UNION ALL SELECT 1) d
            WHERE s.CompanyId = p_CompanyID
        ) b;
    END IF;

    SET v_s1 = LEAST(COALESCE(v_s1, 0), v_total);
    SET v_s2 = LEAST(COALESCE(v_s2, 0), v_total - v_s1);
    SELECT v_total - v_s1 - v_s2 AS Normal, v_s1 AS Special1, v_s2 AS Special2;
END //

-- Late-in rule of the company: from the (LateInAllowedCount + 1)-th late-in day of a month on, the
-- first half of a late-in day is Absent. NULL count = no rule. Receives the date first.
CREATE PROCEDURE PROC_TA_AttendanceUpdationBasedOnLateIn(IN p_ShiftDate DATETIME, IN p_EmployeeCodeId VARCHAR(50),
                                                         IN p_CompanyId INT)
BEGIN
    DECLARE v_date DATE DEFAULT DATE(p_ShiftDate);
    DECLARE v_allowed INT;
    DECLARE v_emp INT;

    SET v_allowed = (SELECT LateInAllowedCount FROM TA_Tbl_BasicShiftSettings WHERE CompanyId = p_CompanyId);
    SET v_emp = (SELECT Employee_Id FROM TA_Tbl_Employees WHERE Employee_Code_Id = p_EmployeeCodeId);

    IF v_allowed IS NOT NULL AND v_emp IS NOT NULL AND (
        SELECT COUNT(*) FROM TA_Tbl_ProcessedData
        WHERE Employee_Id = v_emp AND ProcessFlag = 1 AND LateInMins > 0
          AND Date BETWEEN v_date - INTERVAL (DAYOFMONTH(v_date) - 1) DAY AND v_date) > v_allowed THEN
        UPDATE TA_Tbl_ProcessedData
        SET FNAttendanceCode = 'Absent'
        WHERE Employee_Id = v_emp AND Date = v_date AND ProcessFlag = 1
          AND LateInMins > 0 AND FNAttendanceCode = 'Present';
    END IF;
END //

-- Sandwich rule of the company (AbsentOnWeekOffHoliday = 1): a run of processed weekly-off/holiday
-- days (Attendance 'Weekly Off' or 'Holiday') with an Absent day right before and right after it is
-- marked Absent. Checks the run holding the date, or the runs just before and after an Absent date.
-- Receives the date first.
CREATE PROCEDURE Proc_TA_MarkAbsentForWeekoffHoliday(IN p_Date DATETIME, IN p_EmployeeCodeId VARCHAR(50),
                                                     IN p_CompanyId INT)
BEGIN
    DECLARE v_date DATE DEFAULT DATE(p_Date);
    DECLARE v_emp INT;
    DECLARE v_att VARCHAR(50);
    DECLARE v_s DATE;
    DECLARE v_e DATE;

    SET v_emp = (SELECT Employee_Id FROM TA_Tbl_Employees WHERE Employee_Code_Id = p_EmployeeCodeId);

    IF v_emp IS NOT NULL AND COALESCE((SELECT AbsentOnWeekOffHoliday FROM TA_Tbl_BasicShiftSettings
                                       WHERE CompanyId = p_CompanyId), 0) = 1 THEN
        SET v_att = (SELECT Attendance FROM TA_Tbl_ProcessedData
                     WHERE Employee_Id = v_emp AND Date = v_date AND ProcessFlag = 1);

        IF v_att IN ('Weekly Off', 'Holiday', 'Absent') THEN
            IF v_att = 'Absent' THEN
                -- run after: [v_date+1, e1]
                SET v_e = v_date;
                WHILE EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp AND ProcessFlag = 1
                              AND Date = v_e + INTERVAL 1 DAY AND Attendance IN ('Weekly Off', 'Holiday')) DO
                    SET v_e = v_e + INTERVAL 1 DAY;
                END WHILE;
                IF v_e > v_date AND EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp
                                            AND ProcessFlag = 1 AND Date = v_e + INTERVAL 1 DAY AND Attendance = 'Absent') THEN
                    UPDATE TA_Tbl_ProcessedData
                    SET Attendance = 'Absent', FNAttendanceCode = 'Absent', ANAttendanceCode = 'Absent'
                    WHERE Employee_Id = v_emp AND Date BETWEEN v_date + INTERVAL 1 DAY AND v_e;
                END IF;
                -- run before: [s1, v_date-1]
                SET v_s = v_date;
                WHILE EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp AND ProcessFlag = 1
                              AND Date = v_s - INTERVAL 1 DAY AND Attendance IN ('Weekly Off', 'Holiday')) DO
                    SET v_s = v_s - INTERVAL 1 DAY;
                END WHILE;
                IF v_s < v_date AND EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp
                                            AND ProcessFlag = 1 AND Date = v_s - INTERVAL 1 DAY AND Attendance = 'Absent') THEN
                    UPDATE TA_Tbl_ProcessedData
                    SET Attendance = 'Absent', FNAttendanceCode = 'Absent', ANAttendanceCode = 'Absent'
                    WHERE Employee_Id = v_emp AND Date BETWEEN v_s AND v_date - INTERVAL 1 DAY;
                END IF;
            ELSE
                -- the run holding the date
                SET v_s = v_date;
                SET v_e = v_date;
                WHILE EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp AND ProcessFlag = 1
                              AND Date = v_s - INTERVAL 1 DAY AND Attendance IN ('Weekly Off', 'Holiday')) DO
                    SET v_s = v_s - INTERVAL 1 DAY;
                END WHILE;
                WHILE EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp AND ProcessFlag = 1
                              AND Date = v_e + INTERVAL 1 DAY AND Attendance IN ('Weekly Off', 'Holiday')) DO
                    SET v_e = v_e + INTERVAL 1 DAY;
                END WHILE;
                IF EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp AND ProcessFlag = 1
                           AND Date = v_s - INTERVAL 1 DAY AND Attendance = 'Absent')
                   AND EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Id = v_emp AND ProcessFlag = 1
                               AND Date = v_e + INTERVAL 1 DAY AND Attendance = 'Absent') THEN
                    UPDATE TA_Tbl_ProcessedData
                    SET Attendance = 'Absent', FNAttendanceCode = 'Absent', ANAttendanceCode = 'Absent'
                    WHERE Employee_Id = v_emp AND Date BETWEEN v_s AND v_e;
                END IF;
            END IF;
        END IF;
    END IF;
END //

-- Undoes the bonus-leave credit of the employee for the date (the day is being processed again).
CREATE PROCEDURE Proc_Ta_ResetBonusLeaveForService(IN p_Employee_Code_Id VARCHAR(50), IN p_dtmDate DATETIME)
BEGIN
    DELETE b
    FROM TA_Tbl_BonusLeave b
    JOIN TA_Tbl_Employees e ON e.Employee_Id = b.Employee_Id
    WHERE e.Employee_Code_Id = p_Employee_Code_Id
      AND b.Worked_Date = DATE(p_dtmDate);
END //

-- Credits one bonus-leave day for every processed day a comp-off eligible employee worked (both
-- punches, Attendance 'Present') on a weekly off or holiday, and marks that row Status 'BL'.
CREATE PROCEDURE Proc_Ta_UpdateBonusLeavesForService()
BEGIN
    INSERT INTO TA_Tbl_BonusLeave (Employee_Id, Worked_Date, BonusDays)
    SELECT p.Employee_Id, p.Date, 1
    FROM TA_Tbl_ProcessedData p
    JOIN TA_Tbl_Employees e ON e.Employee_Id = p.Employee_Id
    WHERE p.ProcessFlag = 1
      AND e.CompOff_Eligible = 1
      AND p.Attendance = 'Present'
      AND (p.FNAttendanceCode IN ('Weekly Off', 'Holiday') OR p.ANAttendanceCode IN ('Weekly Off', 'Holiday'))
      AND NOT EXISTS (SELECT 1 FROM TA_Tbl_BonusLeave b
                      WHERE b.Employee_Id = p.Employee_Id AND b.Worked_Date = p.Date);

    UPDATE TA_Tbl_ProcessedData p
    JOIN TA_Tbl_BonusLeave b ON b.Employee_Id = p.Employee_Id AND b.Worked_Date = p.Date
    SET p.Status = 'BL'
    WHERE p.ProcessFlag = 1 AND (p.Status IS NULL OR p.Status <> 'BL');
END //

-- Physical work minutes of the card on the date (first column): the sum over the punch pairs with
-- both punches of out - in, seconds dropped. One row, 0 when there is no pair.
CREATE PROCEDURE Proc_TA_CalculatePhysicalWorkHoursForService(IN p_inSwipeCardNo VARCHAR(50), IN p_Date VARCHAR(40))
BEGIN
    SELECT CAST(COALESCE(SUM(GREATEST(0, TIMESTAMPDIFF(MINUTE,
                   DATE_FORMAT(c.Clk_InDate, '%Y-%m-%d %H:%i:00'),
                   DATE_FORMAT(c.Clk_OutDate, '%Y-%m-%d %H:%i:00')))), 0) AS SIGNED) AS WorkMins
    FROM TA_Tbl_ClockDetails c
    WHERE c.Clk_EmpId = p_inSwipeCardNo
      AND c.Clk_Date = CAST(p_Date AS DATE)
      AND c.IsVoid = 0
      AND c.Clk_InDate IS NOT NULL
      AND c.Clk_OutDate IS NOT NULL;
END //

DELIMITER ;
