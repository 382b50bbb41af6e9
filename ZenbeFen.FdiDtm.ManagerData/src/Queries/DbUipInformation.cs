/*
 * Holds one Uip row joined with its assembly and runtime by GetUipInformation; AssemblyFilePath
 * and RuntimeName are null when those LEFT JOINs find no match.
 */
using ZenbeFen.FdiDtm.ManagerData.Queries;
using System;


namespace ZenbeFen.FdiDtm.ManagerData.Queries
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
    }
}
