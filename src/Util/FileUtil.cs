/*
 * Writes daily log files and uploads files, either by an HTTP PUT into dated folders or to FTP.
 * WriteLog appends one timestamped line to a per-day file under C:/dll_log/<year> and swallows
 * every error. UploadFile creates a yyyy-MM/dd folder under the target, prefixes the file name
 * with the time, and PUTs the file's bytes there. FtpUploadFile decodes host, user and password
 * from Constant.FTP_URL, has MakeDir create each directory level, uploads under a GUID name, then
 * renames the file to its real name. GetRequest builds every FtpWebRequest used by MakeDir and
 * FtpUploadFile.
 */
using MIVELIX.DLL.Comm;
using System;
using System.Text;
using System.IO;
using System.Net;

namespace MIVELIX.DLL.Util
{
    public class FileUtil
    {
        /// <summary>
        /// 写log文件
        /// </summary>
        /// <param name="text"></param>
        /// <param name="type"></param>
        public static void WriteLog(string text, string type)
        {
            // Declared outside the try so the finally block can reach it. If opening failed, fs
            // stays null, and the inner catch absorbs the resulting exception.
            StreamWriter fs = null;
            try
            {
                String path = String.Format("C:/dll_log/{0}", DateTime.Now.Year);
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                string str = string.Format("{0}/{1}_log.txt", path, DateTime.Now.ToString("yyyyMMdd"));
                // A null type throws inside the try, so the message is dropped silently. Only
                // "sql" routes to the _err file; every other type goes to _log.
                if (type.Equals("sql")) str = string.Format("{0}/{1}_err.txt", path, DateTime.Now.ToString("yyyyMMdd"));

                fs = new StreamWriter(str, true, Encoding.GetEncoding("gb2312"));
                fs.WriteLine(string.Format("【{0}】{1}", DateTime.Now.ToString("HH:mm:ss"), text));
            }
            catch { }
            finally
            {
                try
                {
                    fs.Flush();
                    fs.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// 上传图片/视频
        /// </summary>
        /// <param name="fromFilePath">本地路径+文件名</param>
        /// <param name="toFilePath">ftp路径</param>
        /// <returns></returns>
        public static string UploadFile(string fromFilePath, string toFilePath)
        {
            string curDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // Keeps the text after the last backslash, so "D:\img\a.jpg" gives "a.jpg". With no
            // backslash, LastIndexOf returns -1 and the whole string is kept.
            string fromFileName = fromFilePath.Substring(fromFilePath.LastIndexOf(@"\") + 1);
            string suffix = fromFileName.Substring(fromFileName.LastIndexOf(".") + 1);

            if (!toFilePath.EndsWith("/")) toFilePath += "/";
            // Substring(0, 7) is the "yyyy-MM" part of curDate and Substring(8, 2) the "dd" part,
            // so the target becomes "<toFilePath>/yyyy-MM/dd".
            toFilePath = toFilePath + curDate.Substring(0, 7) + "/" + curDate.Substring(8, 2);

            // The folder is created through the file system, so toFilePath must be a path that
            // Directory accepts.
            if (!Directory.Exists(toFilePath))
            {
                Directory.CreateDirectory(toFilePath);
            }

            toFilePath = toFilePath + "/" + curDate.Substring(11).Replace(":", ".") + "_" + fromFileName;

            WebClient webClient = new WebClient();
            webClient.Credentials = CredentialCache.DefaultCredentials;
            // The whole file is read into memory before the upload stream is opened.
            FileStream fs = new FileStream(fromFilePath, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);
            //二进制方式读取文件内容
            byte[] postArray = r.ReadBytes((int)fs.Length);
            fs.Dispose();
            // The PUT upload completes when this stream is closed in finally. Any write error is
            // replaced by a generic exception without its inner cause.
            Stream postStream = webClient.OpenWrite(toFilePath, "PUT");
            try
            {
                if (postStream.CanWrite) postStream.Write(postArray, 0, postArray.Length);
            }
            catch (Exception)
            {
                throw new Exception("文件上传失败！");
            }
            finally
            {
                postStream.Close();
                webClient.Dispose();
            }

            return toFilePath;
        }

        /// <summary>
        /// 获取请求FTP服务器的URI
        /// </summary>
        /// <param name="URI"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static FtpWebRequest GetRequest(string URI, string username, string password)
        {
            FtpWebRequest result = (FtpWebRequest)FtpWebRequest.Create(URI);//根据URI创建FtpWebRequest对象
            result.Credentials = new NetworkCredential(username, password);//指定登录FTP服务器的帐户和密码
            // Because KeepAlive is false, each request made through this method uses its own
            // control connection.
            result.KeepAlive = false;//完成文件上传下载后，关闭控制连接。
            return result;//返回FtpWebRequest对象
        }

        public static void MakeDir(string dirName, string ftpHostIP, string username, string password)
        {
            FtpWebRequest ftpWebRequest;
            // Levels accumulate in dir: for "OP/yyyy-MM/dd", requests go to host/OP, then
            // host/OP/yyyy-MM, then host/OP/yyyy-MM/dd.
            string dir = "";//非常重要，没有的话，dir会越来越长，迟早出问题

            //检查文件目录是否存在
            string[] dirs = dirName.Split('/');
            for (int i = 0, len = dirs.Length; i < len; i++)
            {
                // Any failure, including for a level that already exists, is swallowed so the
                // deeper levels are still attempted.
                try
                {
                    dir += (dir.Equals("") ? dirs[i] : ("/" + dirs[i]));
                    string uri = "ftp://" + ftpHostIP + "/" + dir;
                    ftpWebRequest = GetRequest(uri, username, password);
                    ftpWebRequest.Method = WebRequestMethods.Ftp.MakeDirectory;//文件夹不存在则创建文件夹
                    ftpWebRequest.GetResponse().Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// FTP上传文件
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static string FtpUploadFile(string fileUrl)
        {
            FileInfo fileInfo = new FileInfo(fileUrl);

            //用机型>年月>日期  组成文件夹
            string dir = Constant.OP_NO + "/" + DateTime.Now.ToString("yyyy-MM") + "/" + DateTime.Now.ToString("dd");

            //Ftp://IP+账号+密码
            string ftpServer = EncryptUtil.Base64Decrypt(Constant.FTP_URL);

            string[] hostUserPassword = ftpServer.Replace("http://", "").Split('/');

            string host = hostUserPassword[0];
            string username = hostUserPassword[1];
            string password = hostUserPassword[2];

            //文件夹如果不存在则创建
            MakeDir(dir, host, username, password);

            //临时文件改名
            string path = Guid.NewGuid().ToString();

            // The file is uploaded under a GUID name; the rename below gives it its real name only
            // after all data is sent.
            string uri = "FTP://" + host + "/" + dir + "/" + path;

            FtpWebRequest fileFtp = GetRequest(uri, username, password);
            fileFtp.Method = WebRequestMethods.Ftp.UploadFile;//设置请求的方法为：上传文件
            fileFtp.UseBinary = true;//指定数据传输类型
            fileFtp.UsePassive = true;
            fileFtp.ContentLength = fileInfo.Length;//上传文件大小
            // The loop stops once a read returns fewer than buffLength bytes. A 5000-byte file is
            // read as 2096, 2096 and 808 bytes, ending after the third read; an empty file writes
            // 0 bytes once.
            int buffLength = 2096;
            byte[] buff = new byte[buffLength];//定义一个缓冲区
            int contentLen;
            using (FileStream fs = fileInfo.OpenRead())//打开一个文件流 (System.IO.FileStream) 去读上传的文件
            {
                try
                {
                    using (Stream strm = fileFtp.GetRequestStream())//把上传的文件写入流
                    {
                        do
                        {
                            contentLen = fs.Read(buff, 0, buffLength);//每次读文件流的2KB
                            strm.Write(buff, 0, contentLen);//流内容没有结束
                        } while (contentLen >= buffLength);
                    }
                }
                catch (Exception)
                {
                    // Any failure while opening or writing the request stream becomes this generic
                    // exception.
                    throw new Exception("FTP操作异常：上传失败...");
                }
            }

            //修改名字
            fileFtp = null;
            // A fresh request is needed because a WebRequest cannot be reused after its response.
            fileFtp = GetRequest(uri, username, password);
            fileFtp.Method = WebRequestMethods.Ftp.Rename;
            fileFtp.RenameTo = fileInfo.Name;

            //重命名文件
            try
            {
                // If the rename fails, the catch deletes the GUID-named upload and throws. If that
                // delete itself fails, its own exception propagates instead.
                fileFtp.GetResponse().Close();
            }
            catch (Exception)
            {
                fileFtp = null;
                fileFtp = GetRequest(uri, username, password);
                fileFtp.Method = WebRequestMethods.Ftp.DeleteFile;

                //删除文件
                fileFtp.GetResponse().Close();

                throw new Exception("FTP操作异常：命名失败...");
            }
            fileFtp = null;


            // The returned URI uses the same host and dir as the upload, with the final file name
            // in place of the GUID.
            return "FTP://" + host + "/" + dir + "/" + fileInfo.Name;
        }
    }
}
