/*
 * Builds SQL text for consultation lists and department patient lists, runs it through
 * DALUse.Query, and returns the resulting tables, filling a blank status-name column on the
 * consult list rows. The methods share no instance state. The current user and department are read
 * from EmrSysPubVar at call time, and caller-supplied strings pass through EscapeSql before being
 * quoted into SQL. Two methods first expand a department code into the codes of its department
 * group, then filter by that quoted list. The consult lists differ mainly in their status filter:
 * exactly 1, from 2 up, or from 1 to 8.
 */
using System;
using System.Data;
using ELBEREX.EmrSysDAL;
using ELBEREX.EmrSysCom;

namespace ELBEREX.CONSULTWS
{
    /// <summary>
    /// 连接服务器
    /// </summary>
   
    public class ConsultWSDAL
    {

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling single quotes keeps a quoted literal closed, so O'Neil becomes O''Neil
            // inside '...'. A null value is passed back as null, which string concatenation
            // renders as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 临床科室-会诊列表(接受会诊)
        /// </summary>
        /// <param name="strCount"></param>
        /// <returns></returns>
        public DataTable getDeptConsultInviteList(string strCount)
        {
            DataTable dt = new DataTable();
            DataSet dsResult = new DataSet();
            // Joins consult master a to its detail rows b on patient, visit and invite time.
            // Patient index c supplies name and inpatient number, file index d filters the visit,
            // and mr_on_line e supplies the bed label. DISTINCT removes duplicate rows the joins
            // can produce. CONSULT_STATUS_NAME starts as an empty literal column so it can be
            // filled after the query.
            string sqlCmd = "SELECT distinct a.CONSULT_INVITE_TIME,a.CONSULT_CLASS,a.CONSULT_DEADLINE,a.DEPT_NAME,a.DOCTOR_ID,a.DOCTOR_NAME,a.FILE_NO,";
            sqlCmd += " c.INP_NO,a.PATIENT_ID,a.VISIT_ID,c.NAME,b.DEPT_CODE,b.CONSULT_STATUS,'' CONSULT_STATUS_NAME,b.CONSULT_DATE_TIME,b.dept_name CONSULT_DEPT_NAME,b.CONSULT_DOCTOR_NAME,b.CONFIRM_DATE_TIME,e.BED_LABEL,'在院' as BED_NO ";
            sqlCmd += " FROM EMR_CONSULT_MASTER a, EMR_CONSULT_DETAIL b,PAT_MASTER_INDEX c,MR_FILE_INDEX d,mr_on_line e  ";
            sqlCmd += " WHERE a.PATIENT_ID =b.PATIENT_ID AND ";
            sqlCmd += " a.VISIT_ID =b.VISIT_ID AND ";
            // e is matched on the master's department, so a consult is listed only if its patient
            // visit appears in mr_on_line under the requesting department.
            sqlCmd += " a.PATIENT_ID=e.PATIENT_ID and a.VISIT_ID=e.VISIT_ID and a.dept_code=e.dept_code and ";
            sqlCmd += " a.PATIENT_ID =d.PATIENT_ID AND ";
            sqlCmd += " a.VISIT_ID =d.VISIT_ID AND ";
            // A visit with no file index row having MR_CLASS 'AL' and FILE_FLAG other than 'T'
            // drops out of the list entirely.
            sqlCmd += " d.FILE_FLAG <>'T' AND d.MR_CLASS='AL' AND ";
            sqlCmd += " a.CONSULT_INVITE_TIME =b.CONSULT_INVITE_TIME AND ";
            // With strCount "0", the list covers invitations to any department linked to the
            // current user in user_dept, except consults raised by the user's current department.
            // Any other value, including null, lists only invitations to the current department.
            if (strCount=="0")
            {
                sqlCmd += " b.DEPT_CODE in (select user_dept from user_dept  where user_id='" + EmrSysPubVar.getUserID() + "'  ) AND ";
                sqlCmd += " a.dept_code<> '" + EmrSysPubVar.getDeptCode() + "' AND ";
            }
            else
            {
                sqlCmd += " b.DEPT_CODE= '" + EmrSysPubVar.getDeptCode() + "' AND ";
            }
            sqlCmd += " a.PATIENT_ID =c.PATIENT_ID AND ";
            // Only detail rows still at status 1 are returned, newest invitation first. Each
            // earlier clause ends with AND, so this clause completes the WHERE.
            sqlCmd += " b.CONSULT_STATUS=1 order by a.CONSULT_INVITE_TIME desc";

            dsResult = DALUse.Query(sqlCmd);
            // If the query yields no table, the empty DataTable created at the start is returned.
            if (dsResult.Tables.Count > 0)
            {
                dt = dsResult.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    // Status is compared as text, so a numeric 1 reads as "1". Status 1 is
                    // labelled 申请, or 接受 once a confirm time exists. Status 2 and 9 get fixed
                    // labels, and any other value keeps the empty name. Here only status 1 can
                    // arrive.
                    switch (dr["CONSULT_STATUS"].ToString())
                    {
                        case "1":
                            dr["CONSULT_STATUS_NAME"] = "申请";
                            if (dr["CONFIRM_DATE_TIME"] != System.DBNull.Value)
                            {
                                dr["CONSULT_STATUS_NAME"] = "接受";
                            }
                            break;
                        case "2":
                            dr["CONSULT_STATUS_NAME"] = "完成";
                            break;
                        case "9":
                            dr["CONSULT_STATUS_NAME"] = "结束";
                            break;
                        default:
                            break;
                    }
                }
            }
            return dt;
        }
       
        /// <summary>
        /// 发出会诊列表(申请会诊)
        /// </summary>
        /// <returns></returns>
        public DataTable getDeptConsultApplyList()
        {
            DataTable dt = new DataTable();
            DataSet dsResult = new DataSet();
            // Lists consults raised by the current department from the master table, joined to
            // patient index b and mr_on_line e for name and bed label. The status is the master's
            // overall status, not the status of each invited department.
            string sqlCmd = "SELECT a.CONSULT_INVITE_TIME,a.CONSULT_CLASS,a.CONSULT_DEADLINE,a.CONSULT_STATUS,'' CONSULT_STATUS_NAME,a.DOCTOR_NAME,a.FILE_NO,";
            sqlCmd += " b.INP_NO,a.PATIENT_ID,a.VISIT_ID,b.NAME,e.BED_LABEL";
            sqlCmd += " FROM EMR_CONSULT_MASTER a, PAT_MASTER_INDEX b,mr_on_line e ";
            sqlCmd += " WHERE a.PATIENT_ID =b.PATIENT_ID AND ";
            sqlCmd += "a.PATIENT_ID =e.PATIENT_ID and a.VISIT_ID=e.VISIT_ID and a.DEPT_CODE=e.DEPT_CODE and ";
            sqlCmd += " a.DEPT_CODE= '" + EmrSysPubVar.getDeptCode() + "'";
            // Keeps statuses 1 through 8, newest invitation first, so the "9" case below never
            // matches here.
            sqlCmd += " and a.CONSULT_STATUS>0 and a.CONSULT_STATUS<9 order by a.CONSULT_INVITE_TIME desc";

            dsResult = DALUse.Query(sqlCmd);
            if (dsResult.Tables.Count > 0)
            {
                foreach (DataRow dr in dsResult.Tables[0].Rows)
                {
                    switch (dr["CONSULT_STATUS"].ToString())
                    {
                        // Unlike the invite lists, status 1 has no confirm-time check, because
                        // this query selects no confirm time.
                        case "1":
                            dr["CONSULT_STATUS_NAME"] = "申请";
                            break;
                        case "2":
                            dr["CONSULT_STATUS_NAME"] = "完成";
                            break;
                        case "9":
                            dr["CONSULT_STATUS_NAME"] = "结束";
                            break;
                        default:
                            break;
                    }
                }
                // The rows were labelled in place, so assigning the table after the loop gives the
                // same result as before it.
                dt = dsResult.Tables[0];
            }
            return dt;
        }
       
        /// <summary>
        /// 发出会诊表格
        /// </summary>
        /// <param name="strPatientID"></param>
        /// <param name="nVisitID"></param>
        /// <param name="dtInviteTime"></param>
        /// <returns></returns>
        public DataTable getDeptConsultDetailList(string strPatientID, int nVisitID, DateTime dtInviteTime)
        {
            DataTable dt = new DataTable();
            DataSet dsResult = new DataSet();
            // Returns one row per invited department for a single consult, identified by patient,
            // visit and invite time together.
            string sqlCmd = "SELECT dept_code,consult_status,'' consult_status_name, DEPT_NAME,CONFIRM_DATE_TIME,CONSULT_DOCTOR_NAME,CONSULT_DATE_TIME";
            sqlCmd += " FROM EMR_CONSULT_DETAIL ";

            // The invite time goes to DBCustomFunctionUse.ToDate as its default ToString text,
            // which follows the current culture. The visit id is an int, so it is placed in the
            // SQL unquoted.
            sqlCmd += " WHERE  PATIENT_ID='" + EscapeSql(strPatientID) + "' AND VISIT_ID="+nVisitID+" AND CONSULT_INVITE_TIME="
                + DBCustomFunctionUse.ToDate(dtInviteTime.ToString(),false,false);
            // Status 9 rows are excluded here as well, leaving statuses 1 to 8.
            sqlCmd += " and CONSULT_STATUS>0 and CONSULT_STATUS<9";
            dsResult = DALUse.Query(sqlCmd);
            if (dsResult.Tables.Count > 0)
            {
                foreach (DataRow dr in dsResult.Tables[0].Rows)
                {
                    switch (dr["CONSULT_STATUS"].ToString())
                    {
                        case "1":
                            dr["CONSULT_STATUS_NAME"] = "申请";
                            if (dr["CONFIRM_DATE_TIME"] != System.DBNull.Value)
                            {
                                dr["CONSULT_STATUS_NAME"] = "接受";
                            }
                            break;
                        case "2":
                            dr["CONSULT_STATUS_NAME"] = "完成";
                            break;
                        case "9":
                            dr["CONSULT_STATUS_NAME"] = "结束";
                            break;
                        default:
                            break;
                    }
                }
                dt = dsResult.Tables[0];
            }
            return dt;
        }
        
        /// <summary>
        /// 根据用户ID获得科室信息
        /// </summary>
        /// <param name="strUserID"></param>
        /// <returns></returns>
        public static DataTable GetUserDept(string strUserID)
        {
            // Joins users, user_dept and dept_dict so that each department linked to the user
            // comes back with its name. A user with no links gives an empty table. Unlike the list
            // methods, this one is static.
            string sqlCmd = "select b.USER_DEPT,c.DEPT_NAME from users a,user_dept b,dept_dict c where a.user_id=b.user_id and b.user_dept=c.dept_code and a.user_id='" + EscapeSql(strUserID) + "'";
            return DALUse.Query(sqlCmd).Tables[0];
        }

        /// <summary>
        /// 科室会诊,会诊完成
        /// </summary>
        /// <param name="strDeptCode"></param>
        /// <returns></returns>
        public DataSet getConsultFinish(string strDeptCode)
        {
            string strDeptGroup = "";

            // The subquery finds the group of strDeptCode, and the outer query returns every
            // department in that group. If the code has no group, no rows come back and the
            // fallback below applies.
            string sqlCmd = "SELECT DEPT_CODE FROM DEPT_DICT WHERE DEPT_GROUP=(SELECT DEPT_GROUP FROM DEPT_DICT WHERE DEPT_CODE='" + EscapeSql(strDeptCode) + "')";
            DataTable dtGroupDept = DALUse.Query(sqlCmd).Tables[0];
            foreach (DataRow dr in dtGroupDept.Rows)
            {
                // Builds a quoted, comma-separated list: codes 0101 and 0102 give '0101','0102',
                // and the trailing comma is cut off below.
                strDeptGroup += "'" + EscapeSql(dr["DEPT_CODE"].ToString()) + "',";
            }
            if (strDeptGroup.Length > 0)
            {
                strDeptGroup = strDeptGroup.Substring(0, strDeptGroup.Length - 1);
            }
            else
            {
                // With no group rows, the list falls back to the given code alone, so the IN ()
                // list is never empty.
                strDeptGroup = "'"+EscapeSql(strDeptCode)+"'";
            }

            sqlCmd = "SELECT * from EMR_CONSULT_MASTER ";
            sqlCmd += " WHERE DEPT_CODE in (" + strDeptGroup + ")  ";
            // Returns the whole DataSet of master rows at status 9, with all columns, for any
            // department in the group.
            sqlCmd += "  and CONSULT_STATUS=9 ";
            return DALUse.Query(sqlCmd);
        }


        /// <summary>
        /// 获取科室的病人在院列表
        /// </summary>
        /// <param name="strDeptcode"></param>
        /// <returns></returns>
        public DataSet getPatientListByDept(string strDeptcode)
        {
            string strDeptGroup = "";
            string sqlCmd = "SELECT DEPT_CODE FROM DEPT_DICT WHERE DEPT_GROUP=(SELECT DEPT_GROUP FROM DEPT_DICT WHERE DEPT_CODE='" + EscapeSql(strDeptcode) + "')";
            DataTable dtGroupDept = DALUse.Query(sqlCmd).Tables[0];
            foreach (DataRow dr in dtGroupDept.Rows)
            {
                strDeptGroup += "'" + EscapeSql(dr["DEPT_CODE"].ToString()) + "',";
            }
            if (strDeptGroup.Length > 0)
            {
                strDeptGroup = strDeptGroup.Substring(0, strDeptGroup.Length - 1);
            }
            else
            {
                strDeptGroup = "'" + EscapeSql(strDeptcode) + "'";
            }

            // Lists patients from the group departments who have an mr_on_line row at STATUS '0'
            // with a requesting doctor and whose visit doctor-part status is below 3.
            // PATS_IN_HOSPITAL supplies ward and bed. AGE, BED_LABEL, InHospitalDays,
            // CommitMrDays, MrStatus, IN_HOSPITAL_DEPT_NAME and CONSULT_FINISH are blank or zero
            // placeholder columns that this method does not fill.
            sqlCmd = "SELECT a.PATIENT_ID,a.INP_NO,a.NAME,a.SEX,a.DATE_OF_BIRTH,'' as MRQC,";
            sqlCmd += " b.VISIT_ID,b.CHARGE_TYPE,b.ADMISSION_DATE_TIME,b.DISCHARGE_DATE_TIME,b.DEPT_DISCHARGE_FROM,";
            sqlCmd += " c.STATUS,c.REQUEST_DOCTOR_ID,c.REQUEST_DATE_TIME,c.PARENT_DOCTOR_ID,c.SUPER_DOCTOR_ID,c.DEPT_CODE,";
            sqlCmd += " d.WARD_CODE,d.DEPT_CODE as IN_HOSPITAL_DEPT_CODE,d.BED_NO,d.ADM_WARD_DATE_TIME,d.NURSING_CLASS,d.PATIENT_CONDITION,d.DIAGNOSIS,";
            sqlCmd += " '' as AGE,'' as BED_LABEL,0 as InHospitalDays,0 as CommitMrDays,ON_LINE_FLAG,b.DIAGNOSIS_DATE ,b.MR_DOCTOR_PART_STATUS,'' MrStatus,'' IN_HOSPITAL_DEPT_NAME ,HOUSEMAN_NAME,b.charge_type,d.PATIENT_CONDITION,0 as CONSULT_FINISH,";
            // On SQL Server the identity column is bracketed, because IDENTITY is a reserved word
            // there. Other connection types get the name bare. ToUpper makes the type check
            // case-insensitive.
            if (DALUse.getClientConnectType().ToUpper() == "SQLSERVER")
            {
                sqlCmd += "b.[identity]";
            }
            else
            {
                sqlCmd += "b.identity";
            }
            sqlCmd += " FROM PAT_MASTER_INDEX a,PAT_VISIT b,MR_ON_LINE c,PATS_IN_HOSPITAL d ";
            sqlCmd += " WHERE ( a.PATIENT_ID = b.PATIENT_ID ) AND  ";
            sqlCmd += " ( b.PATIENT_ID = c.PATIENT_ID ) AND ";
            sqlCmd += " ( b.VISIT_ID = c.VISIT_ID ) AND  ";
            // The b-to-d join conditions come from DBCustomFunctionUse.GetJoinString rather than a
            // literal equality.
            sqlCmd += DBCustomFunctionUse.GetJoinString("b.PATIENT_ID", "d.PATIENT_ID") + " AND  ";
            sqlCmd += DBCustomFunctionUse.GetJoinString("b.VISIT_ID", "d.VISIT_ID") + " AND  ";
            // A later clause separately requires c.DEPT_CODE to be in the group. So every row must
            // have its mr_on_line department in the group, whatever its discharge department.
            sqlCmd += " (( b.DEPT_DISCHARGE_FROM in (" + strDeptGroup + ")) OR ";
            sqlCmd += " ( c.DEPT_CODE in (" + strDeptGroup + "))) AND ";
            sqlCmd += " ( c.STATUS='0') AND ";
            sqlCmd += " ( b.MR_DOCTOR_PART_STATUS < 3 ) AND  ";
            sqlCmd += " ( c.DEPT_CODE in (" + strDeptGroup + ")) AND ";
            sqlCmd += " ( c.REQUEST_DOCTOR_ID is not null )";
            return DALUse.Query(sqlCmd);
        }
        /// <summary>
        /// 临床科室-会诊列表(接受会诊)
        /// </summary>
        /// <param name="strCount"></param>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public DataTable getDeptConsultFinishList(string strCount,string strWhere)
        {
            DataTable dt = new DataTable();
            DataSet dsResult = new DataSet();
            // Uses the same joins and the same department choice by strCount as the invite list,
            // but keeps detail rows at status 2 or higher.
            string sqlCmd = "SELECT distinct a.CONSULT_INVITE_TIME,a.CONSULT_CLASS,a.CONSULT_DEADLINE,a.DEPT_NAME,a.DOCTOR_ID,a.DOCTOR_NAME,a.FILE_NO,";
            sqlCmd += " c.INP_NO,a.PATIENT_ID,a.VISIT_ID,c.NAME,b.DEPT_CODE,b.CONSULT_STATUS,'' CONSULT_STATUS_NAME,b.CONSULT_DATE_TIME,b.dept_name CONSULT_DEPT_NAME,b.CONSULT_DOCTOR_NAME,b.CONFIRM_DATE_TIME,e.BED_LABEL,'在院' as BED_NO ";
            sqlCmd += " FROM EMR_CONSULT_MASTER a, EMR_CONSULT_DETAIL b,PAT_MASTER_INDEX c,MR_FILE_INDEX d,mr_on_line e  ";
            sqlCmd += " WHERE a.PATIENT_ID =b.PATIENT_ID AND ";
            sqlCmd += " a.VISIT_ID =b.VISIT_ID AND ";
            sqlCmd += " a.PATIENT_ID=e.PATIENT_ID and a.VISIT_ID=e.VISIT_ID and a.dept_code=e.dept_code and ";
            sqlCmd += " a.PATIENT_ID =d.PATIENT_ID AND ";
            sqlCmd += " a.VISIT_ID =d.VISIT_ID AND ";
            sqlCmd += " d.FILE_FLAG <>'T' AND d.MR_CLASS='AL' AND ";
            sqlCmd += " a.CONSULT_INVITE_TIME =b.CONSULT_INVITE_TIME AND ";
            if (strCount == "0")
            {
                sqlCmd += " b.DEPT_CODE in (select user_dept from user_dept  where user_id='" + EmrSysPubVar.getUserID() + "'  ) AND ";
                sqlCmd += " a.dept_code<> '" + EmrSysPubVar.getDeptCode() + "' AND ";
            }
            else
            {
                sqlCmd += " b.DEPT_CODE= '" + EmrSysPubVar.getDeptCode() + "' AND ";
            }
            sqlCmd += " a.PATIENT_ID =c.PATIENT_ID AND ";
            // strWhere is inserted verbatim between two clauses, so it must be empty or end with
            // AND, for example " a.CONSULT_CLASS='1' AND ". Without the trailing AND, two
            // conditions are left with no operator between them.
            sqlCmd += strWhere;
            // With status 2 or above, the labels below are 完成 for 2 and 结束 for 9. Other values
            // such as 3 keep an empty name.
            sqlCmd += " b.CONSULT_STATUS>=2 order by a.CONSULT_INVITE_TIME desc";

            dsResult = DALUse.Query(sqlCmd);
            if (dsResult.Tables.Count > 0)
            {
                dt = dsResult.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    switch (dr["CONSULT_STATUS"].ToString())
                    {
                        case "1":
                            dr["CONSULT_STATUS_NAME"] = "申请";
                            if (dr["CONFIRM_DATE_TIME"] != System.DBNull.Value)
                            {
                                dr["CONSULT_STATUS_NAME"] = "接受";
                            }
                            break;
                        case "2":
                            dr["CONSULT_STATUS_NAME"] = "完成";
                            break;
                        case "9":
                            dr["CONSULT_STATUS_NAME"] = "结束";
                            break;
                        default:
                            break;
                    }
                }
            }
            return dt;
        }
    }
}
