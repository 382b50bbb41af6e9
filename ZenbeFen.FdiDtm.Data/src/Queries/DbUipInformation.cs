/*
 * UIP row with its assembly path and runtime name, read by GetDbUipsInformation; Restricted is a
 * nullable date, so a NULL column maps to null.
 */
using System;

namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal sealed class DbUipInformation
    {
        public int idUip { get; set; }

        public string UipGuid { get; set; }

        public string UipSystemLabel { get; set; }

        public string UipStyle { get; set; }

        public int idAssembly { get; set; }

        public string AssemblyFilePath { get; set; }

        public DateTime? Restricted { get; set; }

        public string RuntimeName { get; set; }

        public string UipVersion { get; set; }
    }
}
