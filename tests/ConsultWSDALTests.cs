/*
 * Checks ConsultWSDAL queries against fixed rows loaded from data.sql. The static constructor
 * loads that data once, before any test runs. Each test instance sets user U1 and department D1,
 * so every query runs as that user in that department. Rows turns the chosen columns of each row
 * into one pipe-joined string and sorts the results, so the assertions do not depend on row order.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ELBEREX.CONSULTWS;
using ELBEREX.EmrSysCom;
using ELBEREX.EmrSysDAL;
using Xunit;

public class ConsultWSDALTests
{
    private readonly ConsultWSDAL dal = new ConsultWSDAL();

    static ConsultWSDALTests()
    {
        // data.sql is read from the build output folder and sent as a single command, and the
        // returned DataSet is discarded.
        DALUse.Query(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.sql")));
    }

    public ConsultWSDALTests()
    {
        EmrSysPubVar.setUserID("U1");
        EmrSysPubVar.setDeptCode("D1");
    }

    private static string[] Rows(DataTable dt, params string[] columns)
    {
        // For example, a row with PATIENT_ID P1 and VISIT_ID 1 gives "P1|1".
        return dt.Rows.Cast<DataRow>().Select(r => string.Join("|", columns.Select(c => r[c].ToString()))).OrderBy(s => s).ToArray();
    }

    [Fact]
    public void InviteListHasInvitationsToUsersDepartmentsButNotThoseOfCurrentDepartment()
    {
        // P2/1 was applied for by D1 itself, P1/2 has FILE_FLAG 'T', P1/3 another MR_CLASS, P2/2 is completed.
        Assert.Equal(new[] { "P1|1|张三|D1|内科一|+1|申请", "P1|1|张三|D3|外科|+1|接受" },
            Rows(dal.getDeptConsultInviteList("0"), "PATIENT_ID", "VISIT_ID", "NAME", "DEPT_CODE", "CONSULT_DEPT_NAME", "BED_LABEL", "CONSULT_STATUS_NAME"));
    }

    [Fact]
    public void InviteListWithOtherCountHasInvitationsToCurrentDepartmentOnly()
    {
        // Any count other than "0" narrows the list to invitations addressed to D1 itself.
        Assert.Equal(new[] { "P1|D1" }, Rows(dal.getDeptConsultInviteList("1"), "PATIENT_ID", "DEPT_CODE"));
    }

    [Fact]
    public void ApplyListHasConsultationsOfCurrentDepartmentInProgress()
    {
        // P2/3 has ended (status 9).
        Assert.Equal(new[] { "P2|1|李四|+4|申请" },
            Rows(dal.getDeptConsultApplyList(), "PATIENT_ID", "VISIT_ID", "NAME", "BED_LABEL", "CONSULT_STATUS_NAME"));
    }

    [Fact]
    public void DetailListHasDepartmentsOfConsultationInProgressWrittenInAnyCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // A day-first culture makes the date text differ from the invariant form, and the original
        // culture is restored before the assertion.
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        DataTable dt = dal.getDeptConsultDetailList("P1", 1, new DateTime(2026, 1, 5, 9, 0, 0));
        CultureInfo.CurrentCulture = culture;
        // D4 has ended (status 9).
        Assert.Equal(new[] { "D1|内科一|申请", "D3|外科|接受" }, Rows(dt, "DEPT_CODE", "DEPT_NAME", "CONSULT_STATUS_NAME"));
    }

    [Fact]
    public void UserDeptHasUsersDepartmentsWithNames()
    {
        Assert.Equal(new[] { "D1|内科一", "D3|外科" }, Rows(ConsultWSDAL.GetUserDept("U1"), "USER_DEPT", "DEPT_NAME"));
    }

    [Fact]
    public void ConsultFinishHasEndedConsultationsOfDepartmentsGroup()
    {
        // D2 is passed, but the ended consultation belongs to D1, so D2's group must take in D1.
        Assert.Equal(new[] { "P2|3|D1" }, Rows(dal.getConsultFinish("D2").Tables[0], "PATIENT_ID", "VISIT_ID", "DEPT_CODE"));
    }

    [Fact]
    public void PatientListHasInHospitalPatientsOfDepartmentsGroup()
    {
        // P2/1 has MR_ON_LINE.STATUS '1', P2/2 has MR_DOCTOR_PART_STATUS 3.
        Assert.Equal(new[] { "P1|1|张三|D2|赵医生|1|干部" }, Rows(dal.getPatientListByDept("D2").Tables[0],
            "PATIENT_ID", "VISIT_ID", "NAME", "IN_HOSPITAL_DEPT_CODE", "HOUSEMAN_NAME", "ON_LINE_FLAG", "IDENTITY"));
    }

    [Fact]
    public void FinishListHasCompletedAndEndedConsultationsNarrowedByWhere()
    {
        string[] columns = { "PATIENT_ID", "CONSULT_DEPT_NAME", "CONSULT_DOCTOR_NAME", "CONSULT_STATUS_NAME" };
        Assert.Equal(new[] { "P2|内科一|吴医生|完成", "P2|外科|郑医生|结束" }, Rows(dal.getDeptConsultFinishList("0", ""), columns));
        // Non-empty where text ends in AND and filters on b.DEPT_CODE; here it keeps only the D3
        // row.
        Assert.Equal(new[] { "P2|外科|郑医生|结束" }, Rows(dal.getDeptConsultFinishList("0", " b.DEPT_CODE='D3' AND "), columns));
    }

    [Fact]
    public void DepartmentWithNoGroupFallsBackToItself()
    {
        // D4 belongs to no group, yet both queries still return its own rows.
        Assert.Equal(new[] { "P3|D4" }, Rows(dal.getConsultFinish("D4").Tables[0], "PATIENT_ID", "DEPT_CODE"));
        Assert.Equal(new[] { "P3|D4" }, Rows(dal.getPatientListByDept("D4").Tables[0], "PATIENT_ID", "IN_HOSPITAL_DEPT_CODE"));
    }

    [Fact]
    public void QuoteInIdIsEscaped()
    {
        // A quote in an id must give an empty result, not an SQL error.
        Assert.Empty(ConsultWSDAL.GetUserDept("U'1").Rows);
        Assert.Empty(dal.getDeptConsultDetailList("P'1", 1, new DateTime(2026, 1, 5, 9, 0, 0)).Rows);
    }
}
