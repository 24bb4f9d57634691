using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using MIVELIX.DLL.DB;
using Newtonsoft.Json.Linq;
using Xunit;

// Some tests change shared statics (DataAbstr.obj, Constant) and others read back the newest upload:
// run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIVELIX.DLL.Tests
{
    /// <summary>
    /// Base of the tests: the library runs as in a station's process, and is called as a COM client
    /// calls MivelixServiceImpl, late bound by DispId.
    /// </summary>
    public abstract class Com
    {
        /// <summary>
        /// Constant reads its settings from BaseDirectory + "config.ini". A station's process gives
        /// BaseDirectory with its closing separator; under Mono the AppDomain that xunit creates does
        /// not, so it is put back before a test first touches the library.
        /// </summary>
        static Com()
        {
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(AppDomain.CurrentDomain);
            if (setup != null && !setup.ApplicationBase.EndsWith("/")) setup.ApplicationBase += "/";
        }

        public static string Call(int dispId, params object[] args)
        {
            MethodInfo method = typeof(MivelixServiceImpl).GetMethods()
                .Single(m => m.GetCustomAttribute<DispIdAttribute>()?.Value == dispId);
            try
            {
                return (string)method.Invoke(new MivelixServiceImpl(), args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static JObject Json(string reply) => JObject.Parse(reply);

        /// <summary>
        /// The newest row that the MES stand-in stored for an upload (tests run one at a time).
        /// </summary>
        public static DataRow LastUpload() =>
            DBHelper.GetInstance().ExecuteQuery("SELECT proc, sfc, resource_id, operation, data, args::text AS args FROM mes_upload ORDER BY id DESC LIMIT 1").Rows[0];
    }
}
