// Shows each call of ConsultWSDAL for a user and a department: dotnet run --project example -- USER_ID DEPT_CODE
using System;
using System.Data;
using System.Linq;
using ELBEREX.CONSULTWS;
using ELBEREX.EmrSysCom;

// Both values are static state, so set them before the DAL is created and queried; with fewer than
// two arguments this throws IndexOutOfRangeException.
EmrSysPubVar.setUserID(args[0]);
EmrSysPubVar.setDeptCode(args[1]);
ConsultWSDAL dal = new ConsultWSDAL();

Print("getDeptConsultInviteList(\"0\")", dal.getDeptConsultInviteList("0"));
DataTable apply = dal.getDeptConsultApplyList();
Print("getDeptConsultApplyList()", apply);
// The detail lookup needs the key of a real applied row, so it runs only when the apply list has
// one.
if (apply.Rows.Count > 0)
{
    DataRow first = apply.Rows[0];
    // The cast needs CONSULT_INVITE_TIME to hold a non-null DateTime.
    Print("getDeptConsultDetailList(first applied)", dal.getDeptConsultDetailList(first["PATIENT_ID"].ToString(),
        Convert.ToInt32(first["VISIT_ID"]), (DateTime)first["CONSULT_INVITE_TIME"]));
}
Print("GetUserDept", ConsultWSDAL.GetUserDept(args[0]));
// These two calls return a DataSet, so only its first table is printed.
Print("getConsultFinish", dal.getConsultFinish(args[1]).Tables[0]);
Print("getPatientListByDept", dal.getPatientListByDept(args[1]).Tables[0]);
Print("getDeptConsultFinishList(\"0\", \"\")", dal.getDeptConsultFinishList("0", ""));

// Prints a header with the row count, then the column names, then each row's values joined by " |
// "; DBNull values print as empty text.
static void Print(string title, DataTable dt)
{
    Console.WriteLine("== " + title + ": " + dt.Rows.Count + " rows");
    Console.WriteLine(string.Join(" | ", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
    foreach (DataRow dr in dt.Rows)
    {
        Console.WriteLine(string.Join(" | ", dr.ItemArray));
    }
}
