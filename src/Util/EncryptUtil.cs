using System;
using System.Text;

namespace MIVELIX.DLL.Util
{
    /// <summary>
    /// Decodes the base64 values of db_ora.ini (SERVICE_URL, FTP_URL).
    /// </summary>
    public class EncryptUtil
    {
        /// <summary>
        /// Base64解码
        /// </summary>
        /// <param name="text">Base64文本</param>
        /// <returns></returns>
        public static string Base64Decrypt(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
