/*
 * Runs SQL text against PostgreSQL and builds SQL fragments for PostgreSQL. DALUse.Query reads its
 * connection string from the CONSULTWS_DB environment variable, falling back to a local database,
 * opens a new connection for each call and fills a DataSet with the command's result sets.
 * DBCustomFunctionUse turns a date string into a TIMESTAMP literal and two column expressions into
 * an equality condition. Both return text for callers to put into the SQL they pass to Query.
 */
using System;
using System.Data;
using System.Globalization;
using Npgsql;

namespace ELBEREX.EmrSysDAL
{
    /// <summary>
    /// 数据库访问(PostgreSQL)
    /// </summary>
    public class DALUse
    {
        /// <summary>
        /// 连接串:环境变量CONSULTWS_DB,缺省为本机数据库
        /// </summary>
        private static readonly string strConnection = Environment.GetEnvironmentVariable("CONSULTWS_DB")
            ?? "Host=localhost;Database=consultws;Username=consultws;Password=consultws";

        /// <summary>
        /// 执行SQL,返回结果集
        /// </summary>
        /// <param name="sqlCmd"></param>
        /// <returns></returns>
        public static DataSet Query(string sqlCmd)
        {
            DataSet dsResult = new DataSet();
            // Fill opens and closes the connection itself, and the using blocks dispose both
            // objects even when the query throws.
            using (NpgsqlConnection conn = new NpgsqlConnection(strConnection))
            using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(sqlCmd, conn))
            {
                // Each result set becomes one table, named Table, Table1 and so on.
                da.Fill(dsResult);
            }
            return dsResult;
        }

        /// <summary>
        /// 连接的数据库类型
        /// </summary>
        /// <returns></returns>
        public static string getClientConnectType()
        {
            return "POSTGRESQL";
        }
    }

    /// <summary>
    /// 数据库相关的SQL片段
    /// </summary>
    public class DBCustomFunctionUse
    {
        /// <summary>
        /// 由DateTime.ToString()的字符串得到时间表达式
        /// </summary>
        /// <param name="strDate"></param>
        /// <param name="bFlag1">本库的调用均为false,未使用</param>
        /// <param name="bFlag2">本库的调用均为false,未使用</param>
        /// <returns></returns>
        public static string ToDate(string strDate, bool bFlag1, bool bFlag2)
        {
            // The string is parsed in the current culture, so it must have been written by
            // DateTime.ToString() under that same culture.
            DateTime dt = DateTime.Parse(strDate, CultureInfo.CurrentCulture);
            // The literal is formatted in the invariant culture, so 5 Jan 2026 09:00 always gives
            // TIMESTAMP '2026-01-05 09:00:00'.
            return "TIMESTAMP '" + dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// 两列的连接条件
        /// </summary>
        /// <param name="strLeft"></param>
        /// <param name="strRight"></param>
        /// <returns></returns>
        public static string GetJoinString(string strLeft, string strRight)
        {
            // For example, ("a.X", "b.X") gives " ( a.X = b.X ) ".
            return " ( " + strLeft + " = " + strRight + " ) ";
        }
    }
}
