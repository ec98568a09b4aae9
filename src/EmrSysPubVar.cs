/*
 * Keeps the current user id and department code in process-wide static fields that start empty.
 * Every caller and thread shares them, so whatever is set last is what gets read.
 */
namespace ELBEREX.EmrSysCom
{
    /// <summary>
    /// 工作站的公共变量:当前用户与当前科室,由调用者设置
    /// </summary>
    public class EmrSysPubVar
    {
        private static string strUserID = "";
        private static string strDeptCode = "";

        public static string getUserID()
        {
            return strUserID;
        }

        public static void setUserID(string userID)
        {
            strUserID = userID;
        }

        public static string getDeptCode()
        {
            return strDeptCode;
        }

        public static void setDeptCode(string deptCode)
        {
            strDeptCode = deptCode;
        }
    }
}
