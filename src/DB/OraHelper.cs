/*
 * Runs DBHelper's connection, update, query and stored-procedure calls against Oracle.
 * OpenConnection builds a pooled connection string from Constant.SERVICE_URL. The overloads
 * without a DbConnection open their own connection and close it in finally. The overloads taking
 * one leave it open for the caller. Failed SQL is written to the 'sql' log through FileUtil before
 * a failure index or a fixed Constant error text is returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using MIVELIX.DLL.Util;
using MIVELIX.DLL.Comm;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using System.IO;

namespace MIVELIX.DLL.DB
{
    /// <summary>
    /// Ora数据库辅助类
    /// </summary>
    public class OraHelper : DBHelper
    {
        /// <summary>
        /// 打开数据库连接，连不上时写日志并抛出异常
        /// </summary>
        /// <returns>DbConnection</returns>
        public override DbConnection OpenConnection()
        {
            string host = EncryptUtil.Base64Decrypt(Constant.SERVICE_URL);

            String connStr = String.Format(@"Data Source=(DESCRIPTION =
                                                    (ADDRESS_LIST =
                                                    (ADDRESS = (PROTOCOL = TCP)(HOST = {0})(PORT = {1}))
                                                    )
                                                    (CONNECT_DATA =
                                                    (SERVICE_NAME = {2})
                                                    )
                                                    );User Id={3};Password={4};Pooling=True;Max Pool Size=10;Min Pool Size=1;",
                host.Replace("http://", "").Split('/', ':'));

            DbConnection dcon;
            try
            {
                dcon = new OracleConnection(connStr);
                dcon.Open();
                return dcon;
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log; callers get the fixed SQL_ERR_1 text
                // with no inner exception.
                FileUtil.WriteLog(ex.ToString(), "sql");
                throw new Exception(Constant.SQL_ERR_1);
            }
        }

        /// <summary>
        /// 对数据应用多条update语句
        /// </summary>
        /// <param name="sqls">sql语句数组</param>
        /// <returns>执行成功时返回-1；否则返回异常的sql语句的索引</returns>
        public override int ExecuteUpdate(string[] sqls)
        {
            // index moves forward before each statement runs, so a failure names that statement.
            // With three statements and the second failing, index is 1: all are rolled back, the
            // second is logged and 1 is returned.
            int index = -1;
            string tmp = "";
            OracleConnection con = (OracleConnection)OpenConnection();
            OracleTransaction transaction = null;
            try
            {
                OracleCommand comm = new OracleCommand();
                comm.Connection = con;
                transaction = con.BeginTransaction();
                comm.Transaction = transaction;

                foreach (String sql in sqls)
                {
                    index++;
                    tmp = sql;
                    comm.CommandText = sql;
                    comm.ExecuteNonQuery();
                }
                // If Commit itself throws, index already points at the last statement, and that
                // index is returned.
                transaction.Commit();
            }
            catch
            {
                if (transaction != null) transaction.Rollback();
                FileUtil.WriteLog(tmp, "sql");
                // Returning from catch still runs the finally block, so the connection is closed
                // on failure too. A failure before the first statement (BeginTransaction) reports
                // statement 0, since -1 means success.
                return Math.Max(index, 0);
            }
            finally
            {
                CloseConnection(con);
            }

            // After a commit, index equals sqls.Length - 1, so success returns -1; an empty array
            // commits nothing and also returns -1.
            if (index == sqls.Length - 1)
                return -1;
            return index;
        }

        /// <summary>
        /// 对数据应用多条update语句，使用事务自动提交，与DbConnection一起
        /// </summary>
        /// <param name="sqls">sql语句数组</param>
        /// <returns>执行成功时返回-1；否则返回异常的sql语句的索引</returns>
        public override int ExecuteUpdate(DbConnection dcon, string[] sqls)
        {
            // Same indexing and -1 success rule as the overload above; only the owner of the
            // connection differs.
            int index = -1;
            string tmp = "";
            OracleConnection con = (OracleConnection)dcon;
            OracleTransaction transaction = null;
            try
            {
                OracleCommand comm = new OracleCommand();
                comm.Connection = con;
                transaction = con.BeginTransaction();
                comm.Transaction = transaction;

                foreach (String sql in sqls)
                {
                    index++;
                    tmp = sql;
                    comm.CommandText = sql;
                    comm.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            catch
            {
                if (transaction != null) transaction.Rollback();
                FileUtil.WriteLog(tmp, "sql");
                // The caller's connection stays open here, so the caller must close it after a
                // failure as well. A closed connection fails before the first statement: that is
                // statement 0, since -1 means success.
                return Math.Max(index, 0);
            }

            if (index == sqls.Length - 1)
                return -1;
            return index;
        }

        /// <summary>
        /// 数据库查询,出现问题把要执行的sql语句写入日志
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns></returns>
        public override DataTable ExecuteQuery(string sql)
        {
            OracleConnection conn = (OracleConnection)OpenConnection();

            try
            {
                OracleDataAdapter orda = new OracleDataAdapter(sql, conn);
                DataSet ds = new DataSet();
                orda.Fill(ds);
                // Only the first result table is returned; it does not depend on the connection,
                // which finally closes.
                return ds.Tables[0];
            }
            catch
            {
                //不管发生出现异常将要执行的Sql语句写入日志
                FileUtil.WriteLog(sql, "sql");
                // Any failure, including a result with no table at Tables[0], is logged with its
                // SQL and replaced by the fixed SQL_ERR_2 text.
                throw new Exception(Constant.SQL_ERR_2);
            }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// 数据库查询,出现问题把要执行的sql语句写入日志，与DbConnection一起
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <returns></returns>
        public override DataTable ExecuteQuery(DbConnection dcon, string sql)
        {
            // This overload never closes the connection, so several queries can share it, and the
            // caller closes it.
            OracleConnection conn = (OracleConnection)dcon;

            try
            {
                OracleDataAdapter orda = new OracleDataAdapter(sql, conn);
                DataSet ds = new DataSet();
                orda.Fill(ds);
                return ds.Tables[0];
            }
            catch
            {
                //不管发生出现异常将要执行的Sql语句写入日志
                FileUtil.WriteLog(sql, "sql");
                throw new Exception(Constant.SQL_ERR_2);
            }
        }

        /// <summary>
        /// 执行输出存储过程，返回输出值
        /// </summary>
        /// <param name="procName">存储过程名字，应为{O_RESULT, O_MESSAGE}的格式</param>
        /// <param name="paramsIn">输入参数</param>
        /// <returns>返回输出消息值</returns>
        public override string GetOutput(string procName, OracleParameter[] paramsIn)
        {
            // paramsIn must include a parameter named O_MESSAGE, whose value is read once the
            // procedure has run.
            OracleConnection con = (OracleConnection)OpenConnection();

            try
            {
                OracleCommand comm = con.CreateCommand();
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandText = procName;
                comm.Parameters.AddRange(paramsIn);
                comm.ExecuteNonQuery();

                object msg = comm.Parameters["O_MESSAGE"].Value;

                // A CLOB is recognised when the value's ToString text equals the OracleClob type
                // name. It is then read as UTF-16 text in 512-character chunks and joined.
                if (msg.ToString().Equals(typeof(OracleClob).ToString()))
                {
                    OracleClob clob = (OracleClob)msg;
                    string result = "";
                    StreamReader sr = new StreamReader(clob, System.Text.Encoding.Unicode);
                    char[] buffer = new char[512];
                    int len = 0;
                    while ((len = sr.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // 对buffer进行处理  
                        result += new string(buffer, 0, len);
                    }
                    // The text 'null' in any letter case comes back as an empty string, for CLOB
                    // and plain values alike.
                    return result.ToLower().Equals("null") ? "" : result;
                }

                return msg.ToString().ToLower().Equals("null") ? "" : msg.ToString();
            }
            finally
            {
                // Errors from the procedure call are not logged here; they propagate after the
                // connection is closed.
                CloseConnection(con);
            }
        }
    }
}
