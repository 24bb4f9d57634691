/*
 * Abstract database access base with one shared, lazily created instance, chosen by the "sql_type"
 * configuration value. Only "oracle" is accepted and yields an OraHelper; any other value throws.
 * The connection, query, update and procedure methods here are virtual placeholders returning null
 * or -1, so real results come from subclass overrides. CloseConnection is the one concrete
 * operation: it closes and disposes a connection the caller got from OpenConnection.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Data.Common;

namespace MIVELIX.DLL.DB
{
    /// <summary>
    /// DB基类
    /// </summary>
    public abstract class DBHelper
    {
        /// <summary>
        /// Cache for the shared instance. GetInstance sets it on the first call and returns it on
        /// every later call; because it is public, other code can also replace it.
        /// </summary>
        public static DBHelper db = null;

        /// <summary>
        /// 获取数据库连接实例
        /// </summary>
        /// <returns></returns>
        public static DBHelper GetInstance()
        {
            if (db == null)
            {
                // The comparison below is case-sensitive, so "Oracle" throws. If ReadString
                // returns null, Equals throws a NullReferenceException before the else branch is
                // reached.
                String sqlType = Comm.Configuration.ReadString(Comm.Constant.PATH_CONFIG, "sql_type");
                if (sqlType.Equals("oracle"))
                {
                    db = new OraHelper();
                }
                else throw new Exception(Comm.Constant.SQL_ERR_0);
            }
            return db;
        }

        /// <summary>
        /// 开启DB连接
        /// </summary>
        /// <returns></returns>
        public virtual DbConnection OpenConnection()
        {
            return null;
        }

        /// <summary>
        /// 批量执行SQL-update
        /// </summary>
        /// <param name="sqls"></param>
        /// <returns></returns>
        public virtual Int32 ExecuteUpdate(String[] sqls)
        {
            return -1;
        }

        /// <summary>
        /// 批量执行SQL-update
        /// </summary>
        /// <param name="sqls"></param>
        /// <returns></returns>
        public virtual Int32 ExecuteUpdate(DbConnection con, String[] sqls)
        {
            return -1;
        }

        /// <summary>
        /// 执行SQL-query
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public virtual DataTable ExecuteQuery(String sql)
        {
            return null;
        }

        /// <summary>
        /// 执行SQL-query
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public virtual DataTable ExecuteQuery(DbConnection con, String sql)
        {
            return null;
        }

        /// <summary>
        /// 执行函数/存储过程
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="paramsIn"></param>
        /// <returns></returns>
        public virtual String GetOutput(String procName, OracleParameter[] paramsIn)
        {
            return null;
        }

        /// <summary>
        /// 关闭DB连接
        /// </summary>
        public void CloseConnection(DbConnection con)
        {
            // Null and already-closed connections are skipped. Assigning null below only clears
            // this local parameter, not the caller's variable.
            if (con != null && con.State != ConnectionState.Closed)
            {
                con.Close();
                con.Dispose();
                con = null;
            }
        }
    }
}
