/*
 * Tests the library's classes directly rather than through the COM service. It covers station
 * uploads through DataAbstr, checked against the newest mes_upload row that LastUpload reads,
 * DBHelper's batch transactions and error logging, Configuration's ini reads and writes,
 * JsonHelper, and FileUtil's logs and its HTTP and FTP uploads. Log reads the daily files that
 * FileUtil.WriteLog fills, so checks on a file's last line depend on tests running one at a time.
 * Tests that swap DataAbstr.obj or Constant fields restore them in finally, so later tests still
 * see the configured station.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MIVELIX.DLL.Comm;
using MIVELIX.DLL.DB;
using MIVELIX.DLL.Impl;
using MIVELIX.DLL.Util;
using Xunit;

namespace MIVELIX.DLL.Tests
{
    /// <summary>
    /// The library's public calls beside the COM service, through its own classes.
    /// </summary>
    public class LibraryTests : Com
    {
        /// <summary>
        /// The log files and the ini file under test are read and written in GB2312, so the Chinese
        /// values below only round-trip if the library uses the same code page.
        /// </summary>
        static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");

        /// <summary>
        /// The lines of today's log ("log") or err ("err") file that FileUtil.WriteLog writes.
        /// </summary>
        static string[] Log(string type)
        {
            // Files sit in a folder per year and are named by day and kind, as
            // C:/dll_log/<year>/<yyyyMMdd>_err.txt for an err read.
            string path = String.Format("C:/dll_log/{0}/{1}_{2}.txt", DateTime.Now.Year, DateTime.Now.ToString("yyyyMMdd"), type);
            // A day with no file yet gives an empty array, so a count taken with Length starts at
            // 0, while Last() on it would throw.
            return File.Exists(path) ? File.ReadAllLines(path, Gb2312) : new string[0];
        }

        #region DataAbstr

        [Fact]
        public void SetFZCCDDataIsStored()
        {
            Assert.Equal("OK", (string)Json(DataAbstr.GetInstance().SetFZCCDData("CELL000000018", 1, "{\"fz\":1}"))["result"]);
            // Take(2) compares only proc and sfc, the first two columns that LastUpload selects.
            Assert.Equal(new object[] { "P_API_FZCCD_UPLOAD", "CELL000000018" }, LastUpload().ItemArray.Take(2));
        }

        [Fact]
        public void SetZKFKDataIsStored()
        {
            Assert.Equal("OK", (string)Json(DataAbstr.GetInstance().SetZKFKData("CELL000000019", 0, "{\"zk\":1}"))["result"]);
            Assert.Equal(new object[] { "P_API_ZKFK_UPLOAD", "CELL000000019" }, LastUpload().ItemArray.Take(2));
        }

        [Fact]
        public void SetZYDataIsStored()
        {
            Assert.Equal("OK", (string)Json(DataAbstr.GetInstance().SetZYData("CELL000000020", 1, "{\"zy\":1}"))["result"]);
            Assert.Equal(new object[] { "P_API_ZY_UPLOAD", "CELL000000020" }, LastUpload().ItemArray.Take(2));
        }

        [Fact]
        public void SetJYHCDataIsStored()
        {
            Assert.Equal("OK", (string)Json(DataAbstr.GetInstance().SetJYHCData("CELL000000021", 1, "{\"jy\":1}"))["result"]);
            // Here the whole row is compared. Resource and operation come from config.ini, the
            // data is kept as given, and the flag argument 1 is stored as type in args, compared
            // as args::text renders it.
            Assert.Equal(new object[] { "P_API_JYHC_UPLOAD", "CELL000000021", "RES_FR_01", "08_FR", "{\"jy\":1}", "{\"type\": 1}" }, LastUpload().ItemArray);
        }

        [Fact]
        public void GetZYDataReadsTheBarcode()
        {
            Assert.Equal("L2404", (string)Json(DataAbstr.GetInstance().GetZYData("CELL000000022", 1))["cell_lot"]);
        }

        [Fact]
        public void BarcodeUnderTenCharactersIsNgWithoutTheDatabase()
        {
            DataAbstr station = DataAbstr.GetInstance();
            // CELL00000 has nine characters, one under ten, so GetZYData answers NG locally and
            // never reaches the database.
            Assert.Equal("条码错误", (string)Json(station.GetZYData("CELL00000", 1))["message"]);
            Assert.Equal("barcode CELL000000 is unknown", (string)Json(station.GetZYData("CELL000000", 1))["message"]);
            // SetFZCCDData and SetZKFKData have no such check: the MES answers.
            Assert.Equal("barcode CELL1 is unknown", (string)Json(station.SetFZCCDData("CELL1", 1, "{}"))["message"]);
        }

        [Fact]
        public void GetInstancePicksTheStationByOperation()
        {
            // GetInstance caches its choice in the static DataAbstr.obj, so the configured
            // instance and operation are saved here and put back in finally.
            DataAbstr configured = DataAbstr.obj;
            string operation = Constant.OP_NO;
            try
            {
                // Clearing obj makes the next GetInstance choose again from Constant.OP_NO.
                DataAbstr.obj = null;
                Constant.OP_NO = "08_ZY";
                Assert.IsType<DataImpl_IJT>(DataAbstr.GetInstance());
                DataAbstr.obj = null;
                Constant.OP_NO = "PACK_XLBHJ";
                Assert.Equal("DataImpl_PACK_XLBHJ", DataAbstr.GetInstance().GetType().Name);
                DataAbstr.obj = null;
                Constant.OP_NO = "08_NONE";
                // An operation that matches no station gives null, not an exception.
                Assert.Null(DataAbstr.GetInstance());
            }
            finally
            {
                DataAbstr.obj = configured;
                Constant.OP_NO = operation;
            }
        }

        #endregion

        #region DBHelper

        [Fact]
        public void ExecuteUpdateRunsABatchOrRollsItAllBack()
        {
            DBHelper db = DBHelper.GetInstance();
            string count = "SELECT count(*) FROM helper_note";
            // CREATE and DELETE reset helper_note to exactly one row, whatever earlier runs left.
            // -1 is what ExecuteUpdate gives when every statement committed.
            Assert.Equal(-1, db.ExecuteUpdate(new[] { "CREATE TABLE IF NOT EXISTS helper_note (id serial)", "DELETE FROM helper_note", "INSERT INTO helper_note DEFAULT VALUES" }));
            // count(*) is bigint in PostgreSQL, which Npgsql reads as long, hence 1L.
            Assert.Equal(1L, db.ExecuteQuery(count).Rows[0][0]);
            // The third statement fails, so ExecuteUpdate gives 2, that statement's zero-based
            // index. Both inserts before it are rolled back, so the count stays 1.
            Assert.Equal(2, db.ExecuteUpdate(new[] { "INSERT INTO helper_note DEFAULT VALUES", "INSERT INTO helper_note DEFAULT VALUES", "INSERT INTO no_such_table DEFAULT VALUES" }));
            Assert.EndsWith("】INSERT INTO no_such_table DEFAULT VALUES", Log("err").Last());
            Assert.Equal(1L, db.ExecuteQuery(count).Rows[0][0]);

            DbConnection con = db.OpenConnection();
            try
            {
                Assert.Equal(-1, db.ExecuteUpdate(con, new[] { "INSERT INTO helper_note DEFAULT VALUES" }));
                // Index 1 fails and the insert before it is undone too, so only the earlier single
                // insert counts, giving 2.
                Assert.Equal(1, db.ExecuteUpdate(con, new[] { "INSERT INTO helper_note DEFAULT VALUES", "INSERT INTO no_such_table DEFAULT VALUES" }));
                Assert.Equal(2L, db.ExecuteQuery(con, count).Rows[0][0]);
            }
            finally
            {
                db.CloseConnection(con);
            }
            // A closed connection cannot begin the transaction: nothing ran, so it is not success.
            Assert.Equal(0, db.ExecuteUpdate(con, new[] { "INSERT INTO helper_note DEFAULT VALUES" }));
        }

        [Fact]
        public void FailingQueryLogsTheSqlAndThrows()
        {
            DBHelper db = DBHelper.GetInstance();
            // Assert.Throws<Exception> demands exactly System.Exception, not a subclass, so the
            // provider's error must reach the caller as a plain Exception carrying
            // Constant.SQL_ERR_2.
            Assert.Equal(Constant.SQL_ERR_2, Assert.Throws<Exception>(() => db.ExecuteQuery("SELECT * FROM no_such_view")).Message);
            Assert.EndsWith("】SELECT * FROM no_such_view", Log("err").Last());
            DbConnection con = db.OpenConnection();
            try
            {
                Assert.Equal(Constant.SQL_ERR_2, Assert.Throws<Exception>(() => db.ExecuteQuery(con, "SELECT * FROM no_such_table")).Message);
            }
            finally
            {
                db.CloseConnection(con);
            }
        }

        [Fact]
        public void UnreachableDatabaseThrowsSqlErr1()
        {
            string url = Constant.SERVICE_URL;
            // SERVICE_URL holds base64 text. Pointing it at port 1 on loopback, where nothing is
            // expected to listen, makes opening the connection itself fail.
            Constant.SERVICE_URL = Convert.ToBase64String(Encoding.UTF8.GetBytes("http://127.0.0.1:1/mes/mes/mes_pw"));
            // Only err lines added after this count are searched, so older lines that mention the
            // address cannot pass the check.
            int logged = Log("err").Length;
            try
            {
                // DispId 1 is the operator login. An unreachable database surfaces as an Exception
                // with SQL_ERR_1 rather than as an NG reply.
                Assert.Equal(Constant.SQL_ERR_1, Assert.Throws<Exception>(() => Call(1, "OP001")).Message);
                Assert.Contains(Log("err").Skip(logged), line => line.Contains("127.0.0.1:1"));
            }
            finally
            {
                Constant.SERVICE_URL = url;
            }
        }

        #endregion

        #region Comm

        [Fact]
        public void ConfigurationReadsExactKeysAndWritesInPlaceOrAppends()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            File.WriteAllText(path, "[station]\nsite=1000\nline=一号线\n", Gb2312);
            // site exists, so its line is rewritten in place. remark is absent, so a [remark]
            // section holding the key is appended at the end.
            Configuration.WriteString(path, "site", "2000");
            Configuration.WriteString(path, "remark", "二号线");
            // Blank lines are dropped before comparing, since the appended block may be separated
            // from the rest by one.
            Assert.Equal(new[] { "[station]", "site=2000", "line=一号线", "[remark]", "remark=二号线" }, File.ReadAllLines(path, Gb2312).Where(l => l != ""));
            Assert.Equal("2000", Configuration.ReadString(path, "site"));
            Assert.Equal("二号线", Configuration.ReadString(path, "remark"));
            // Keys match whole: sit is a prefix of site and still reads as empty, as does any key
            // in a file that does not exist.
            Assert.Equal("", Configuration.ReadString(path, "sit"));
            Assert.Equal("", Configuration.ReadString(path + ".missing", "site"));
            // A file that can't be read is neither rewritten nor read as empty: the caller is told.
            string[] before = File.ReadAllLines(path, Gb2312);
            // Sharing only writes denies every reader, so both library calls fail to open the file
            // and pass the IOException on.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Write))
            {
                Assert.Throws<IOException>(() => Configuration.WriteString(path, "site", "3000"));
                Assert.Throws<IOException>(() => Configuration.ReadString(path, "site"));
            }
            Assert.Equal(before, File.ReadAllLines(path, Gb2312));
            File.Delete(path);
        }

        [Fact]
        public void JsonHelperRoundTrips()
        {
            var items = new[] { new UpData { sfc = "CELL000000001", flag = "1", ng_code = "", data = "{}" } }.ToList();
            var back = JsonHelper.DeserializeJsonToList<UpData>(JsonHelper.SerializeObject(items));
            Assert.Equal("CELL000000001", Assert.Single(back).sfc);
            Assert.Equal("NG", JsonHelper.DeserializeJsonToObject<ReturnMsg>("{\"result\":\"NG\",\"message\":\"m\"}").Result);
            var reply = JsonHelper.DeserializeAnonymousType("{\"result\":\"OK\",\"qty\":3}", new { result = "", qty = 0 });
            // Anonymous types compare by property values, so equality shows that both fields were
            // filled from the JSON.
            Assert.Equal(new { result = "OK", qty = 3 }, reply);
        }

        #endregion

        #region FileUtil

        [Fact]
        public void WriteLogGoesToTheDailyLogOrErrFile()
        {
            // A fresh Guid makes the line unique, so the file's last line can only come from this
            // call.
            string text = "日志 " + Guid.NewGuid();
            FileUtil.WriteLog(text, "info");
            Assert.Matches("^【\\d\\d:\\d\\d:\\d\\d】" + text + "$", Log("log").Last());
            // Kind sql goes to the err file instead of the log file.
            FileUtil.WriteLog(text, "sql");
            Assert.EndsWith("】" + text, Log("err").Last());
        }

        [Fact]
        public async Task UploadFilePutsTheFileUnderTheDayFolder()
        {
            // Byte 250 lies outside ASCII, so any text decoding on the way would change the body
            // and fail the last check.
            byte[] content = { 1, 2, 3, 250 };
            File.WriteAllBytes("upload.bin", content);
            // Binding port 0 lets the system pick a free port, which is released at once so
            // HttpListener can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            // A worker serves one request: it records the method, path and body, then closes the
            // response.
            var received = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                context.Response.Close();
                return Tuple.Create(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body.ToArray());
            });
            try
            {
                string target = FileUtil.UploadFile("upload.bin", String.Format("http://127.0.0.1:{0}/files", port));
                // The returned URL is the base, a year-month folder, a day folder, and the file
                // name prefixed with a dot-separated stamp of three two-digit groups and one
                // three-digit group.
                Assert.Matches(String.Format(@"^http://127\.0\.0\.1:{0}/files/{1:yyyy-MM}/{1:dd}/\d\d\.\d\d\.\d\d\.\d\d\d_upload\.bin$", port, DateTime.Now), target);
                var put = await received;
                Assert.Equal("PUT", put.Item1);
                Assert.Equal(new Uri(target).AbsolutePath, put.Item2);
                Assert.Equal(content, put.Item3);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void FtpUploadFileRenamesTheUploadIntoTheOperationsDayFolder()
        {
            // Ticks make the name unique per run, so an earlier upload cannot pass the download
            // check.
            string name = "ftp_" + DateTime.Now.Ticks + ".bin";
            byte[] content = Encoding.UTF8.GetBytes("电芯 " + name);
            File.WriteAllBytes(name, content);
            // The decoded FTP_URL splits at '/' into host, user and password. The expected folder
            // is the host, the configured operation, then month and day folders.
            string[] ftp = EncryptUtil.Base64Decrypt(Constant.FTP_URL).Split('/');
            string dir = String.Format("ftp://{0}/08_FR/{1:yyyy-MM}/{1:dd}/", ftp[0], DateTime.Now);

            Assert.Equal(dir + name, FileUtil.FtpUploadFile(name), StringComparer.OrdinalIgnoreCase);

            var client = new WebClient { Credentials = new NetworkCredential(ftp[1], ftp[2]) };
            Assert.Equal(content, client.DownloadData(dir + name));
            FtpWebRequest list = FileUtil.GetRequest(dir, ftp[1], ftp[2]);
            list.Method = WebRequestMethods.Ftp.ListDirectory;
            using (var reader = new StreamReader(list.GetResponse().GetResponseStream()))
            {
                // No entry in the day folder may be named by a Guid, so no temporary name may be
                // left behind after the rename.
                Assert.DoesNotContain(reader.ReadToEnd().Split('\r', '\n'), n => Guid.TryParse(Path.GetFileName(n), out Guid _));
            }
        }

        #endregion
    }
}
