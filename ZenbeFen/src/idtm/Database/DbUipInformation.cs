/*
 * Row shape for a stored UIP, with versions kept as strings and an optional Restricted time.
 * CommandAdd sets its id fields to zero when adding, and DeployUips parses UipVersion as a Version
 * to decide on redeployment.
 */
using System;

namespace ZenbeFen.idtm.Database {
  internal sealed class DbUipInformation {
    public int idUip { get; set; }
    public string UipGuid { get; set; }
    public string UipSystemLabel { get; set; }
    public string UipStyle { get; set; }
    public string UipVersion { get; set; }
    public string UipMajorVersion { get; set; }
    public string FdiTechVersion { get; set; }
    public string CpuArchitecture { get; set; }
    public int idAssembly { get; set; }
    public int idPackage { get; set; }
    public string AssemblyFilePath { get; set; }
    public DateTime? Restricted { get; set; }
    public int idRuntime { get; set; }
    public string RuntimeName { get; set; }
    public string Information { get; set; }
  }
}
