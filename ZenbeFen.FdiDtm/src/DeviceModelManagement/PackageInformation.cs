/*
 * Serializable description of a device package: manufacturer and device type codes and names,
 * package and FDI versions, file name and deployment location. Every property is a DataMember, so
 * all of them take part in data-contract serialization.
 */
using System.Runtime.Serialization;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  [DataContract]
  public class PackageInformation
  {
    [DataMember]
    public int ManufacturerCode { get; set; }

    [DataMember]
    public string ManufacturerName { get; set; }

    [DataMember]
    public string ManufacturerContact { get; set; }

    [DataMember]
    public string ManufacturerUrl { get; set; }

    [DataMember]
    public int DeviceTypeCode { get; set; }

    [DataMember]
    public string DeviceTypeName { get; set; }

    [DataMember]
    public string PackageVersion { get; set; }

    [DataMember]
    public string FdiTechVersion { get; set; }

    [DataMember]
    public string PackageFileName { get; set; }

    [DataMember]
    public string DeploymentLocation { get; set; }

  }
}
