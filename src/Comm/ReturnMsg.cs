/*
 * Carries a result and a message as text.
 */
using System;

namespace MIVELIX.DLL.Comm
{
    public class ReturnMsg
    {
        public String Result { get; set; }

        public String Message { get; set; }
    }
}
