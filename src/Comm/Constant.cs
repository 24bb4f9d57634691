/*
 * Holds the settings file paths, values read from them and fixed error texts shared across the
 * library.
 */
using System;

namespace MIVELIX.DLL.Comm
{
    public class Constant
    {
        public static string PATH_ORA = AppDomain.CurrentDomain.BaseDirectory + "db_ora.ini";
        public static string PATH_CONFIG = AppDomain.CurrentDomain.BaseDirectory + "config.ini";

        /// <summary>
        /// Static initializers run in text order, so the PATH fields are set before these reads; a
        /// missing file or key yields an empty string.
        /// </summary>
        public static string SERVICE_URL = Configuration.ReadString(PATH_ORA, "SERVICE_URL");
        public static string FTP_URL = Configuration.ReadString(PATH_ORA, "FTP_URL");
        public static string SITE = Configuration.ReadString(PATH_CONFIG, "site");
        public static string OP_NO = Configuration.ReadString(PATH_CONFIG, "opeation_id");
        public static string RS_NO = Configuration.ReadString(PATH_CONFIG, "resource_id");

        #region sql语句错误信息
        //配置文件错误
        public const string SQL_ERR_0 = "100. 系统配置文件错误，请联系管理员！";

        //数据库连接出错
        public const string SQL_ERR_1 = "101. 数据库服务器连接不上，请联系管理员！";

        //Mes返回查询数据出错
        public const string SQL_ERR_2 = "102. MES返回数据异常，请检查数据或网络！";
        #endregion
    }
}
