/*
 * Reads and writes key=value lines in a flat GB2312-encoded .ini file, first loading the whole
 * file into an ArrayList of lines. Both methods skip lines starting with '[' and match a key only
 * by the exact text before the first '='. Section headers therefore never scope a lookup.
 * WriteString rewrites the whole file: it edits the line list in memory, empties the file, then
 * appends the rebuilt text.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace MIVELIX.DLL.Comm
{
    public class Configuration
    {
        /// <summary>
        /// Counts ReadString calls for the whole process, including calls where the file does not
        /// exist.
        /// </summary>
        public static int readCount = 0;
        #region 读取.ini文件 MIVELIX.DLL.Comm.Configuration.ReadString("配置文件路径", "Key值")
        /// <summary>
        /// 读取配置文件Key值
        /// </summary>
        public static string ReadString(string path, string keystr)
        {
            readCount++;
            // Stays empty when the file is missing or no line matches, so a missing key looks the
            // same as an empty value.
            string returnValue = "";

            if (File.Exists(path))
            {
                ArrayList Arr = new System.Collections.ArrayList();
                string textStr;
                StreamReader aReader = null;
                try
                {
                    aReader = new StreamReader(path, System.Text.Encoding.GetEncoding("gb2312"));
                    while ((textStr = aReader.ReadLine()) != null)
                    { Arr.Add(textStr); }
                }
                finally
                { if (aReader != null) aReader.Close(); }

                int pos = 0;
                for (int i = 0, j = Arr.Count; (i < j); i++)
                {
                    textStr = Arr[i].ToString();
                    if (textStr.StartsWith("["))
                    { continue; }
                    pos = textStr.IndexOf("=");
                    // pos > 1 needs at least two characters before '=', so a one-letter key never
                    // matches, and a line without '=' gives -1 and is skipped. For 'site=A1', pos
                    // is 4, the key is 'site' and the returned value is 'A1'; the first match
                    // wins.
                    if (pos > 1)
                    {
                        if (textStr.Substring(0, pos) == keystr)
                        { returnValue = textStr.Substring(pos + 1); break; }
                    }
                }
            }
            return returnValue;
        }
        #endregion 读取.ini文件 MIVELIX.DLL.Comm.Configuration.ReadString("配置文件路径", "Key值")

        #region 写.ini文件 MIVELIX.DLL.Comm.Configuration.WriteString("配置文件路径", "Key值", "Value值");
        /// <summary>
        /// 写配置文件
        /// </summary>
        /// <param name="path">配置文件全路径</param>
        /// <param name="keystr">健值</param>
        /// <param name="value">值</param>
        public static void WriteString(string path, string keystr, string value)
        {
            ArrayList Arr = new ArrayList();
            if (File.Exists(path))
            {
                string textStr;
                StreamReader aReader = null;
                try
                {
                    aReader = new StreamReader(path, System.Text.Encoding.GetEncoding("gb2312"));
                    while ((textStr = aReader.ReadLine()) != null)
                    { Arr.Add(textStr); }
                }
                finally
                { if (aReader != null) aReader.Close(); }

                int pos = 0;
                bool found = false;
                for (int n = 0; n < Arr.Count; n++)
                {
                    textStr = Arr[n].ToString();
                    if (textStr.StartsWith("["))
                    { continue; }
                    pos = textStr.IndexOf("=");
                    if (pos > 1)
                    {
                        // Unlike ReadString this loop does not break, so every line holding the
                        // key is replaced.
                        if (textStr.Substring(0, pos) == keystr)
                        { Arr[n] = keystr + "=" + value; found = true; }
                    }
                }
                // A key not found is appended at the end of the file under a new section header
                // named after the key.
                if (!found)
                {
                    found = true;
                    Arr.Add("[" + keystr + "]");
                    Arr.Add(keystr + "=" + value);
                }
            }
            else
            {
                Arr.Clear();
                Arr.Add("##文件创建：" + DateTime.Now.ToString() + "##");
                Arr.Add("[" + keystr + "]");
                Arr.Add(keystr + "=" + value);
            }

            string strText = "";
            for (int i = 0; i < Arr.Count; i++)
            {
                // Blank or whitespace-only lines are dropped when the text is rebuilt, so each
                // write also compacts the file.
                if (!Arr[i].ToString().Trim().Equals(""))
                {
                    strText += Arr[i].ToString();
                    strText += System.Environment.NewLine;
                }
            }

            FileStream aStream = null;
            try
            {
                // OpenOrCreate plus SetLength(0) creates or empties the file, and the StreamWriter
                // below appends to it, which together replaces the old content.
                aStream = File.Open(path, FileMode.OpenOrCreate, FileAccess.Write);
                aStream.Seek(0, SeekOrigin.Begin);
                aStream.SetLength(0);
            }
            finally
            {
                if (aStream != null)
                {
                    aStream.Flush();
                    aStream.Close();
                }
            }

            StreamWriter aWriter = null;
            try
            {
                aWriter = new StreamWriter(path, true, System.Text.Encoding.GetEncoding("gb2312"));
                // strText already ends in a newline, so WriteLine leaves one blank line at the end
                // of the file.
                aWriter.WriteLine(strText);
            }
            finally
            {
                if (aWriter != null)
                {
                    aWriter.Flush();
                    aWriter.Close();
                }
            }
        }
        #endregion 写.ini文件 MIVELIX.DLL.Comm.Configuration.WriteString("配置文件路径", "Key值", "Value值");
    }
}
