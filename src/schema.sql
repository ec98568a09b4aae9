-- Tables read by ConsultWSDAL, each with the columns its queries name. Safe to load again.
CREATE TABLE IF NOT EXISTS DEPT_DICT (
    DEPT_CODE varchar(16) PRIMARY KEY,
    DEPT_NAME varchar(40),
    DEPT_GROUP varchar(16)
);
CREATE TABLE IF NOT EXISTS USERS (
    USER_ID varchar(16) PRIMARY KEY
);
CREATE TABLE IF NOT EXISTS USER_DEPT (
    USER_ID varchar(16),
    USER_DEPT varchar(16)
);
CREATE TABLE IF NOT EXISTS PAT_MASTER_INDEX (
    PATIENT_ID varchar(20) PRIMARY KEY,
    INP_NO varchar(20),
    NAME varchar(40),
    SEX varchar(4),
    DATE_OF_BIRTH timestamp
);
CREATE TABLE IF NOT EXISTS PAT_VISIT (
    PATIENT_ID varchar(20),
    VISIT_ID integer,
    CHARGE_TYPE varchar(20),
    ADMISSION_DATE_TIME timestamp,
    DISCHARGE_DATE_TIME timestamp,
    DEPT_DISCHARGE_FROM varchar(16),
    DIAGNOSIS_DATE timestamp,
    MR_DOCTOR_PART_STATUS integer,
    IDENTITY varchar(20),
    PRIMARY KEY (PATIENT_ID, VISIT_ID)
);
CREATE TABLE IF NOT EXISTS PATS_IN_HOSPITAL (
    PATIENT_ID varchar(20),
    VISIT_ID integer,
    WARD_CODE varchar(16),
    DEPT_CODE varchar(16),
    BED_NO varchar(10),
    ADM_WARD_DATE_TIME timestamp,
    NURSING_CLASS varchar(10),
    PATIENT_CONDITION varchar(10),
    DIAGNOSIS varchar(200),
    HOUSEMAN_NAME varchar(20),
    PRIMARY KEY (PATIENT_ID, VISIT_ID)
);
CREATE TABLE IF NOT EXISTS MR_ON_LINE (
    PATIENT_ID varchar(20),
    VISIT_ID integer,
    DEPT_CODE varchar(16),
    BED_LABEL varchar(10),
    STATUS char(1),
    REQUEST_DOCTOR_ID varchar(16),
    REQUEST_DATE_TIME timestamp,
    PARENT_DOCTOR_ID varchar(16),
    SUPER_DOCTOR_ID varchar(16),
    ON_LINE_FLAG varchar(4),
    PRIMARY KEY (PATIENT_ID, VISIT_ID)
);
CREATE TABLE IF NOT EXISTS MR_FILE_INDEX (
    PATIENT_ID varchar(20),
    VISIT_ID integer,
    FILE_FLAG char(1),
    MR_CLASS varchar(4)
);
CREATE TABLE IF NOT EXISTS EMR_CONSULT_MASTER (
    PATIENT_ID varchar(20),
    VISIT_ID integer,
    CONSULT_INVITE_TIME timestamp,
    CONSULT_CLASS varchar(20),
    CONSULT_DEADLINE timestamp,
    DEPT_CODE varchar(16),
    DEPT_NAME varchar(40),
    DOCTOR_ID varchar(16),
    DOCTOR_NAME varchar(20),
    FILE_NO integer,
    CONSULT_STATUS integer,
    PRIMARY KEY (PATIENT_ID, VISIT_ID, CONSULT_INVITE_TIME)
);
CREATE TABLE IF NOT EXISTS EMR_CONSULT_DETAIL (
    PATIENT_ID varchar(20),
    VISIT_ID integer,
    CONSULT_INVITE_TIME timestamp,
    DEPT_CODE varchar(16),
    DEPT_NAME varchar(40),
    CONSULT_STATUS integer,
    CONFIRM_DATE_TIME timestamp,
    CONSULT_DOCTOR_NAME varchar(20),
    CONSULT_DATE_TIME timestamp,
    PRIMARY KEY (PATIENT_ID, VISIT_ID, CONSULT_INVITE_TIME, DEPT_CODE)
);
