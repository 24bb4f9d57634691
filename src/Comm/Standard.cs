/*
 * Holds one inspection item with description, standard and limits, all as strings.
 */
using System;

namespace MIVELIX.DLL.Comm
{
    public class Standard
    {
        public String INSPECTION_ITEM { get; set; }

        public String INSPECTION_DESC { get; set; }

        public String STANDARD { get; set; }

        public String UPPER_LIMIT { get; set; }

        public String LOWER_LIMIT { get; set; }
    }
}
