// Stand-in of ODP.NET's OracleClob (Oracle.ManagedDataAccess.Types): a CLOB output value, read as a
// stream of the text's UTF-16LE bytes. ToString is not overridden, so it gives the type's name.
using System.IO;
using System.Text;

namespace Oracle.ManagedDataAccess.Types
{
    public class OracleClob : MemoryStream
    {
        internal OracleClob(string text) : base(Encoding.Unicode.GetBytes(text), false)
        {
        }
    }
}
