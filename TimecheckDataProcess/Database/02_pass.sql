-- Procedures of a processing pass. Loaded after 01_schema.sql.
-- A company is a level with ParentId NULL or 0; CompanyId = its LevelId.

DELIMITER //

-- Licence row (the table ships empty).
CREATE PROCEDURE Proc_TA_SelectTA_Tbl_LIC_Details()
BEGIN
    SELECT PackageVersion FROM TA_Tbl_LIC_Details ORDER BY LIC_Id;
END //

-- One row per active company.
CREATE PROCEDURE Proc_Ta_GettingCompanyDetailsForService()
BEGIN
    SELECT LevelId AS CompanyId
    FROM TA_Tbl_Levels
    WHERE (ParentId IS NULL OR ParentId = 0) AND IsActive = 1
    ORDER BY LevelId;
END //

-- Whether the company's overtime needs approval; no row when the company has no settings.
CREATE PROCEDURE Proc_Ta_GetOverTimeApprovalStatusForService(IN p_CompanyId INT)
BEGIN
    SELECT OTApproval FROM TA_Tbl_BasicShiftSettings WHERE CompanyId = p_CompanyId;
END //

-- Settings row of the company that owns p_CompanyId, which is a company id or any level below it.
CREATE PROCEDURE Proc_Ta_GetBasicShiftSettingDetailsForService(IN p_CompanyId INT)
BEGIN
    WITH RECURSIVE up (LevelId, ParentId, Depth) AS (
        SELECT LevelId, ParentId, 0 FROM TA_Tbl_Levels WHERE LevelId = p_CompanyId
        UNION ALL
        SELECT l.LevelId, l.ParentId, up.Depth + 1
        FROM TA_Tbl_Levels l JOIN up ON l.LevelId = up.ParentId
        WHERE up.Depth < 100
    )
    SELECT s.*
    FROM TA_Tbl_BasicShiftSettings s
    JOIN up ON up.LevelId = s.CompanyId
    ORDER BY up.Depth
    LIMIT 1;
END //

-- Stores the company's month-closure end date (the last closed day) for the pass.
-- p_Date is 'MM/dd/yyyy h:mm:ss tt', 'yyyy-MM-dd', or '' (no closure date -> NULL).
CREATE PROCEDURE Proc_Ta_GetMonthClosureEndDateForService(IN p_CompanyId INT, IN p_Date VARCHAR(50))
BEGIN
    DECLARE v_Date DATE DEFAULT NULL;
    SET p_Date = TRIM(COALESCE(p_Date, ''));
    IF p_Date LIKE '%/%' THEN
        SET v_Date = STR_TO_DATE(SUBSTRING_INDEX(p_Date, ' ', 1), '%m/%d/%Y');
    ELSEIF p_Date <> '' THEN
        SET v_Date = STR_TO_DATE(LEFT(p_Date, 10), '%Y-%m-%d');
    END IF;
    DELETE FROM TA_Tbl_TempMonthClosure WHERE CompanyId = p_CompanyId;
    INSERT INTO TA_Tbl_TempMonthClosure (CompanyId, MonthClosure_EndDate) VALUES (p_CompanyId, v_Date);
END //

-- Empties the work table of company levels.
CREATE PROCEDURE Proc_Ta_Delete_CompanyDetailsForService()
BEGIN
    DELETE FROM TA_Tbl_TempCompanyLevels;
END //

-- Puts the company and all levels below it into the work table.
CREATE PROCEDURE Proc_Ta_GetChildrenLevels(IN p_ParentID INT)
BEGIN
    INSERT INTO TA_Tbl_TempCompanyLevels (LevelId, CompanyId)
    WITH RECURSIVE down (LevelId, Depth) AS (
        SELECT LevelId, 0 FROM TA_Tbl_Levels WHERE LevelId = p_ParentID
        UNION ALL
        SELECT l.LevelId, down.Depth + 1
        FROM TA_Tbl_Levels l JOIN down ON l.ParentId = down.LevelId
        WHERE down.Depth < 100
    )
    SELECT DISTINCT LevelId, p_ParentID FROM down;
END //

-- Inserts one unprocessed row per active employee of the levels in the work table per day of the
-- processing window that has no row yet. The window runs from the day after the company's
-- month-closure end date (no date: the first day of the current month), not before the employee's
-- joining date, up to today.
CREATE PROCEDURE PROC_TA_INSERT_PROCESSDATA_SERVICE()
BEGIN
    DECLARE v_Day DATE;
    SELECT MIN(COALESCE(m.MonthClosure_EndDate + INTERVAL 1 DAY,
                        CURDATE() - INTERVAL (DAYOFMONTH(CURDATE()) - 1) DAY))
    INTO v_Day
    FROM (SELECT DISTINCT CompanyId FROM TA_Tbl_TempCompanyLevels) c
    LEFT JOIN TA_Tbl_TempMonthClosure m ON m.CompanyId = c.CompanyId;

    WHILE v_Day IS NOT NULL AND v_Day <= CURDATE() DO
        INSERT INTO TA_Tbl_ProcessedData (Employee_Id, Employee_Code_Id, Date, Level_Id, ProcessFlag)
        SELECT e.Employee_Id, e.Employee_Code_Id, v_Day, e.LevelId, 0
        FROM TA_Tbl_Employees e
        JOIN TA_Tbl_TempCompanyLevels t ON t.LevelId = e.LevelId
        LEFT JOIN TA_Tbl_TempMonthClosure m ON m.CompanyId = t.CompanyId
        WHERE e.IsActive = 1
          AND e.Date_Of_Joining <= v_Day
          AND (m.MonthClosure_EndDate IS NULL OR v_Day > m.MonthClosure_EndDate)
          AND NOT EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData p
                          WHERE p.Employee_Id = e.Employee_Id AND p.Date = v_Day);
        SET v_Day = v_Day + INTERVAL 1 DAY;
    END WHILE;
END //

-- Unprocessed, not errored rows of the company's employees (its levels, put into the work table by
-- Proc_Ta_GetChildrenLevels earlier in the same pass).
CREATE PROCEDURE Proc_Ta_GettingUnProcessedDataForService(IN p_CompanyId INT)
BEGIN
    SELECT p.Process_Rec_ID, p.Employee_Id, p.Employee_Code_Id, p.Date, p.InTime, p.Status,
           e.IsFlexible, e.OT_Eligible, e.CompOff_Eligible, e.LevelId
    FROM TA_Tbl_ProcessedData p
    JOIN TA_Tbl_Employees e ON e.Employee_Id = p.Employee_Id
    JOIN TA_Tbl_TempCompanyLevels t ON t.LevelId = e.LevelId AND t.CompanyId = p_CompanyId
    WHERE p.ProcessFlag = 0 AND p.IsErrored = 0
    ORDER BY p.Employee_Id, p.Date;
END //

-- Flags a row that could not be computed, with its message, so it is not handed out again.
CREATE PROCEDURE Proc_Ta_SkipErroredDataForService(IN p_Process_Rec_ID BIGINT, IN p_ErrorMessage TEXT)
BEGIN
    UPDATE TA_Tbl_ProcessedData
    SET IsErrored = 1, ErrorMessage = p_ErrorMessage
    WHERE Process_Rec_ID = p_Process_Rec_ID;
END //

-- Runs the UPDATE text built by the service.
CREATE PROCEDURE Proc_Ta_UpdateProcessedDataForService(IN p_UpdateQuery LONGTEXT)
BEGIN
    SET @pd_update_query = p_UpdateQuery;
    PREPARE pd_update FROM @pd_update_query;
    EXECUTE pd_update;
    DEALLOCATE PREPARE pd_update;
END //

DELIMITER ;
