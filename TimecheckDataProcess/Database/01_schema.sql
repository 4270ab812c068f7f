-- Schema of the TimecheckDataProcess service (MariaDB). Loaded first into a fresh database;
-- the procedures follow in 02_*.sql, 03_*.sql ...
-- Flags the service reads back and compares with "True" are BIT(1) (they reach .NET as Boolean);
-- flags only procedures read are TINYINT(1). Times of day the service parses are text 'hh:mm AM',
-- durations are text 'HH:mm'.

-- Organisation level tree. A company is a level with ParentId NULL or 0; CompanyId = its LevelId.
CREATE TABLE TA_Tbl_Levels (
    LevelId     INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Level_Name  VARCHAR(100) NOT NULL,
    ParentId    INT NULL,
    IsActive    TINYINT(1) NOT NULL DEFAULT 1,
    KEY (ParentId)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE TA_Tbl_Employees (
    Employee_Id       INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Employee_Code_Id  VARCHAR(50) NOT NULL,           -- swipe card no = TA_Tbl_ClockDetails.Clk_EmpId
    Employee_Name     VARCHAR(100) NULL,
    LevelId           INT NOT NULL,                   -- TA_Tbl_Levels.LevelId
    IsFlexible        BIT(1) NOT NULL DEFAULT b'0',
    OT_Eligible       BIT(1) NOT NULL DEFAULT b'0',
    CompOff_Eligible  BIT(1) NOT NULL DEFAULT b'0',
    IsActive          TINYINT(1) NOT NULL DEFAULT 1,
    Date_Of_Joining   DATE NOT NULL,
    UNIQUE KEY (Employee_Code_Id),
    KEY (LevelId)
) DEFAULT CHARSET=utf8mb4;

-- Punches: one row = one in/out pair. Clk_Date = the date the pair belongs to (shift date).
-- Clk_InDate / Clk_OutDate hold the full punch date and time; Clk_InTime / Clk_OutTime are derived.
CREATE TABLE TA_Tbl_ClockDetails (
    Clk_Id            INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Clk_EmpId         VARCHAR(50) NOT NULL,
    Clk_Date          DATE NOT NULL,
    Clk_InDate        DATETIME NULL,
    Clk_InTime        TIME AS (TIME(Clk_InDate)) VIRTUAL,
    Clk_InPunchType   VARCHAR(20) NULL,               -- e.g. 'In', 'Out Duty'
    Clk_OutDate       DATETIME NULL,
    Clk_OutTime       TIME AS (TIME(Clk_OutDate)) VIRTUAL,
    Clk_OutPunchType  VARCHAR(20) NULL,               -- e.g. 'Out', 'In Duty'; set whenever Clk_OutDate is
    IsVoid            TINYINT(1) NOT NULL DEFAULT 0,
    KEY (Clk_EmpId, Clk_Date)
) DEFAULT CHARSET=utf8mb4;

-- Basic shift settings, one row per company.
CREATE TABLE TA_Tbl_BasicShiftSettings (
    ShiftSettingId        INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CompanyId             INT NOT NULL,
    MonthClosure_EndDate  DATETIME NULL,              -- last day of the closed period
    IsFlexible            BIT(1) NOT NULL DEFAULT b'0',  -- company allows flexible hours
    FlexibleFlag          INT NOT NULL DEFAULT 0,     -- 1 all employees flexible, 2 per employee flag
    HalfDayAttendance     BIT(1) NOT NULL DEFAULT b'0',
    WeekOffOT             DECIMAL(5,2) NOT NULL DEFAULT 1,  -- OT multiplier on a weekly off
    HolidayOT             DECIMAL(5,2) NOT NULL DEFAULT 1,  -- OT multiplier on a holiday
    otOption              VARCHAR(20) NULL,           -- 'WeeklyOff': holiday on a weekly off paid as weekly off
    OTRoundoffEnable      BIT(1) NOT NULL DEFAULT b'0',
    LateExit              TINYINT NOT NULL DEFAULT 0, -- 0/1
    EarlyExit             TINYINT NOT NULL DEFAULT 0, -- 0/1
    LateEntry             TINYINT NOT NULL DEFAULT 0, -- 0/1
    EarlyEntry            TINYINT NOT NULL DEFAULT 0, -- 0/1
    AfterShiftTime        BIT(1) NOT NULL DEFAULT b'1',  -- count time after shift end as extra
    BeforeShiftTime       BIT(1) NOT NULL DEFAULT b'1',  -- count time before shift start as extra
    DefinedWorkhrs        BIT(1) NOT NULL DEFAULT b'0',
    OTApproval            BIT(1) NOT NULL DEFAULT b'0',  -- overtime needs approval
    LateInAllowedCount    INT NULL,                   -- late-ins allowed per month; each further one makes the first half Absent; NULL = no rule
    AbsentOnWeekOffHoliday TINYINT(1) NOT NULL DEFAULT 0, -- sandwich rule: weekly off/holiday between absences is Absent
    WeekOffLunchMins      INT NOT NULL DEFAULT 0,     -- lunch deducted when working on a weekly off/holiday
    UNIQUE KEY (CompanyId)
) DEFAULT CHARSET=utf8mb4;

-- Special overtime bands of a company: minutes worked inside band 1 / band 2 count as Special1 /
-- Special2, the rest as Normal. A band may run past midnight (From > To). NULL = band not used.
CREATE TABLE TA_Tbl_SpecialOTSettings (
    CompanyId          INT NOT NULL PRIMARY KEY,
    Special1_FromTime  TIME NULL,
    Special1_ToTime    TIME NULL,
    Special2_FromTime  TIME NULL,
    Special2_ToTime    TIME NULL
) DEFAULT CHARSET=utf8mb4;

-- Overtime round-off slabs of a shift setting: OT minutes between From_Mins and To_Mins become RoundOff_Mins.
CREATE TABLE TA_Tbl_OTRoundOffSettings (
    OTRoundOff_Id   INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ShiftSettingId  INT NOT NULL,
    From_Mins       DECIMAL(10,2) NOT NULL,
    To_Mins         DECIMAL(10,2) NOT NULL,
    RoundOff_Mins   DECIMAL(10,2) NOT NULL,
    KEY (ShiftSettingId)
) DEFAULT CHARSET=utf8mb4;

-- Licence, shipped empty.
CREATE TABLE TA_Tbl_LIC_Details (
    LIC_Id          INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PackageVersion  VARCHAR(500) NULL                 -- encrypted 'packageid.version'
) DEFAULT CHARSET=utf8mb4;

-- Work tables of a pass.
CREATE TABLE TA_Tbl_TempMonthClosure (
    CompanyId             INT NOT NULL PRIMARY KEY,
    MonthClosure_EndDate  DATE NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE TA_Tbl_TempCompanyLevels (
    LevelId    INT NOT NULL PRIMARY KEY,
    CompanyId  INT NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- Daily attendance rows.
CREATE TABLE TA_Tbl_ProcessedData (
    Process_Rec_ID       BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Employee_Id          INT NOT NULL,
    Employee_Code_Id     VARCHAR(50) NOT NULL,
    Date                 DATE NOT NULL,
    Level_Id             INT NULL,
    Shift_Id             INT NULL,
    Shift_StartTime      VARCHAR(10) NULL,            -- 'hh:mm AM'
    Shift_EndTime        VARCHAR(10) NULL,
    InTime               VARCHAR(10) NULL,            -- 'h:mm AM' or '00:00'
    OutTime              VARCHAR(10) NULL,
    Indate               VARCHAR(10) NULL,            -- 'MM/dd/yyyy'
    Outdate              VARCHAR(10) NULL,
    Inpunch              VARCHAR(100) NULL,
    Outpunch             VARCHAR(100) NULL,
    Status               VARCHAR(10) NULL,            -- 'BL' = bonus-leave day
    Attendance           VARCHAR(50) NULL,
    FNAttendanceCode     VARCHAR(50) NULL,
    ANAttendanceCode     VARCHAR(50) NULL,
    LeaveCode            VARCHAR(50) NULL,
    TotalDays            DECIMAL(4,2) NULL,
    LateIn               VARCHAR(10) NULL,            -- durations 'HH:mm'
    LateInMins           DECIMAL(10,2) NULL,
    EarlyOut             VARCHAR(10) NULL,
    EarlyOutMins         DECIMAL(10,2) NULL,
    EarlyEntry           TINYINT NULL,
    EarlyInmins          DECIMAL(10,2) NULL,
    EarlyInHrs           VARCHAR(10) NULL,
    LateExit             TINYINT NULL,
    lateExitMins         DECIMAL(10,2) NULL,
    lateExitHours        VARCHAR(10) NULL,
    WorkHrs              VARCHAR(10) NULL,
    WorkHoursInMins      DECIMAL(10,2) NULL,
    HrsWork              VARCHAR(10) NULL,
    HoursWorkInMins      DECIMAL(10,2) NULL,
    HrsLess              VARCHAR(10) NULL,
    LessHoursInMins      DECIMAL(10,2) NULL,
    HrsExtra             VARCHAR(10) NULL,
    ExtraMins            DECIMAL(10,2) NULL,
    HrsOT                VARCHAR(10) NULL,
    OtMins               DECIMAL(10,2) NULL,
    NormOT               VARCHAR(10) NULL,
    OffOT                VARCHAR(10) NULL,
    HolOT                VARCHAR(10) NULL,
    OvertimeStatus       VARCHAR(20) NULL,
    SPEC_NormOT1         VARCHAR(10) NULL,
    SPEC_NormOTMins1     DECIMAL(10,2) NULL,
    SPEC_NormOT2         VARCHAR(10) NULL,
    SPEC_NormOTMins2     DECIMAL(10,2) NULL,
    SPEC_OffOT1          VARCHAR(10) NULL,
    SPEC_OffOTMins1      DECIMAL(10,2) NULL,
    SPEC_OffOT2          VARCHAR(10) NULL,
    SPEC_OffOTMins2      DECIMAL(10,2) NULL,
    SPEC_HOLOT1          VARCHAR(10) NULL,
    SPEC_HOLOTMins1      DECIMAL(10,2) NULL,
    SPEC_HOLOT2          VARCHAR(10) NULL,
    SPEC_HOLOTMins2      DECIMAL(10,2) NULL,
    BreakHrs             VARCHAR(10) NULL,
    BreakHrsInMins       DECIMAL(10,2) NULL,
    LunchHrs             VARCHAR(10) NULL,
    LunchHrsInMins       DECIMAL(10,2) NULL,
    PermissionHrs        VARCHAR(10) NULL,
    PermissionHrsInMins  DECIMAL(10,2) NULL,
    YearSettingId        INT NULL,
    ProcessFlag          TINYINT NOT NULL DEFAULT 0,  -- 1 = processed
    IsErrored            TINYINT(1) NOT NULL DEFAULT 0,  -- set by Proc_Ta_SkipErroredDataForService
    ErrorMessage         TEXT NULL,
    UNIQUE KEY (Employee_Id, Date),
    KEY (ProcessFlag, IsErrored)
) DEFAULT CHARSET=utf8mb4;

-- Overtime approval decision per processed row (at most one row per Process_RecID).
CREATE TABLE TA_Tbl_OverTimeStatus (
    Process_RecID   BIGINT NOT NULL PRIMARY KEY,
    OverTimeStatus  VARCHAR(20) NOT NULL              -- 'Approved', 'Rejected', 'Pending'
) DEFAULT CHARSET=utf8mb4;

-- Temporary weekdays: on these dates, for these levels, the listed shifts close early at ClosingTime.
CREATE TABLE TA_Tbl_TemWeekday (
    TempWeekday_Id        INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TempWeekday_FromDate  DATE NOT NULL,
    TempWeekday_ToDate    DATE NOT NULL,
    ClosingTime           VARCHAR(10) NULL,           -- 'hh:mm AM'
    ShiftId               VARCHAR(200) NULL,          -- shift ids, comma separated, no spaces: '3,5'
    IsDeleted             TINYINT(1) NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE Ta_Tbl_Temporary_WeeklyOff_Levels (
    TempWeekday_Id  INT NOT NULL,
    LevelId         INT NOT NULL,
    PRIMARY KEY (TempWeekday_Id, LevelId)
) DEFAULT CHARSET=utf8mb4;

-- Shift master.
CREATE TABLE TA_Tbl_Shifts (
    ShiftId                       INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CompanyId                     INT NOT NULL,
    Shift_Name                    VARCHAR(50) NOT NULL,
    Shift_StartTime               VARCHAR(8) NOT NULL,   -- 'hh:mm AM' (2-digit hour)
    Shift_EndTime                 VARCHAR(8) NOT NULL,
    Shift_FirstHalf_EndTime       VARCHAR(8) NOT NULL,
    Shift_SecondHalf_StartTime    VARCHAR(8) NOT NULL,
    Shift_BreakStartTime1         VARCHAR(8) NOT NULL DEFAULT '00:00',  -- '00:00' = no break
    Shift_BreakEndTime1           VARCHAR(8) NOT NULL DEFAULT '00:00',
    Shift_BreakStartTime2         VARCHAR(8) NOT NULL DEFAULT '00:00',  -- break 2 = lunch
    Shift_BreakEndTime2           VARCHAR(8) NOT NULL DEFAULT '00:00',
    Shift_BreakStartTime3         VARCHAR(8) NOT NULL DEFAULT '00:00',
    Shift_BreakEndTime3           VARCHAR(8) NOT NULL DEFAULT '00:00',
    Shift_TotalWorkingHours       VARCHAR(5) NOT NULL,   -- 'HH:mm'
    Shift_FirstHalfWorkingHours   VARCHAR(5) NOT NULL,
    Shift_SecondHalfWorkingHours  VARCHAR(5) NOT NULL,
    Shift_GraceInTime             VARCHAR(5) NOT NULL DEFAULT '00:00',
    Shift_GraceOutTime            VARCHAR(5) NOT NULL DEFAULT '00:00',
    Shift_WorkingDay_OverTime     DECIMAL(5,2) NOT NULL DEFAULT 1,  -- OT multiplier, 0 = no OT
    Shift_MinTimeOT               VARCHAR(5) NOT NULL DEFAULT '00:00',
    Shift_MaxTimeOT               VARCHAR(5) NOT NULL DEFAULT '00:00',
    ShiftType                     BIT(1) NOT NULL DEFAULT b'1',  -- 1 breaks from the shift, 0 from punches
    isStraightShift               BIT(1) NOT NULL DEFAULT b'0',
    BreakMins                     DECIMAL(6,2) NOT NULL DEFAULT 0,  -- deducted on a straight shift
    `24HrsShift`                  BIT(1) NOT NULL DEFAULT b'0'
) DEFAULT CHARSET=utf8mb4;

-- Shift of an employee over a date range (To_Date NULL = open).
CREATE TABLE TA_Tbl_EmployeeShifts (
    EmployeeShift_Id  INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Employee_Id       INT NOT NULL,
    ShiftId           INT NOT NULL,
    From_Date         DATE NOT NULL,
    To_Date           DATE NULL,
    KEY (Employee_Id, From_Date)
) DEFAULT CHARSET=utf8mb4;

-- Weekly off days of a level.
CREATE TABLE TA_Tbl_WeeklyOffs (
    WeeklyOff_Id  INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LevelId       INT NOT NULL,
    WeekOff_Day   VARCHAR(10) NOT NULL,             -- 'Sunday' .. 'Saturday'
    KEY (LevelId)
) DEFAULT CHARSET=utf8mb4;

-- Additional weekly offs of a level: the Nth weekday of every month.
CREATE TABLE TA_Tbl_AdditionalWeekOffs (
    AddlWeekOff_Id     INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LevelId            INT NOT NULL,
    Addl_WeekOff_Day   VARCHAR(10) NOT NULL,        -- 'Sunday' .. 'Saturday'
    Addl_WeekOff_Week  VARCHAR(12) NOT NULL,        -- 'First Week' .. 'Fifth Week'
    KEY (LevelId)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE TA_Tbl_Holidays (
    Holiday_Id    INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Holiday_Name  VARCHAR(100) NOT NULL,
    Holiday_Date  DATE NOT NULL,
    Holiday_Type  CHAR(1) NOT NULL DEFAULT 'G',     -- 'G' general
    IsDeleted     TINYINT(1) NOT NULL DEFAULT 0,
    KEY (Holiday_Date)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE TA_Tbl_HolidayLevels (
    Holiday_Id  INT NOT NULL,
    LevelId     INT NOT NULL,
    PRIMARY KEY (Holiday_Id, LevelId)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE TA_Tbl_LeaveTypes (
    LeaveType_id    INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LeaveType       VARCHAR(10) NOT NULL,           -- short code, e.g. 'CL'
    LeaveType_Name  VARCHAR(50) NULL
) DEFAULT CHARSET=utf8mb4;

-- Leave applications. From Leave_FromDate (session Leave_SessionFrom) to Leave_ToDate (session Leave_SessionTo).
CREATE TABLE TA_Tbl_LeaveApplications (
    Leave_Id           INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Employee_Id        INT NOT NULL,
    Type               VARCHAR(20) NOT NULL DEFAULT 'Leave',  -- 'Leave','Restricted Holiday','Comp Off','ESI','LOP'
    LeaveType_id       INT NOT NULL DEFAULT 0,       -- TA_Tbl_LeaveTypes when Type = 'Leave'
    Leave_FromDate     DATE NOT NULL,
    Leave_ToDate       DATE NOT NULL,
    Leave_SessionFrom  VARCHAR(12) NOT NULL DEFAULT 'First half',   -- 'First half' / 'Second half'
    Leave_SessionTo    VARCHAR(12) NOT NULL DEFAULT 'Second half',
    IsApproved         TINYINT(1) NOT NULL DEFAULT 0,
    KEY (Employee_Id, Leave_FromDate)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE TA_Tbl_Permissions (
    Permission_Id        INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Employee_Id          INT NOT NULL,
    Permission_Date      DATE NOT NULL,
    Permission_FromTime  DATETIME NOT NULL,
    Permission_ToTime    DATETIME NOT NULL,
    No_Of_Hours          VARCHAR(5) NOT NULL,          -- 'HH:mm'
    IsApproved           TINYINT(1) NOT NULL DEFAULT 0,
    KEY (Employee_Id, Permission_Date)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE TA_Tbl_YearSettings (
    YearSettings_Id        INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    YearSettings_FromDate  DATE NOT NULL,
    YearSettings_ToDate    DATE NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- Bonus leave (comp-off) credits: one row per day worked on a weekly off/holiday; balance = SUM(BonusDays).
CREATE TABLE TA_Tbl_BonusLeave (
    BonusLeave_Id  INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Employee_Id    INT NOT NULL,
    Worked_Date    DATE NOT NULL,
    BonusDays      DECIMAL(4,2) NOT NULL DEFAULT 1,
    UNIQUE KEY (Employee_Id, Worked_Date)
) DEFAULT CHARSET=utf8mb4;
