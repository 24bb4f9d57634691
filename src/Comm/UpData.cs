/*
 * Holds one upload record: sfc, flag, NG code and data text.
 */
using System;

namespace MIVELIX.DLL.Comm
{
    public class UpData
    {
        public String sfc { get; set; }

        public String flag { get; set; }

        public String ng_code { get; set; }

        public String data { get; set; }
    }
}
