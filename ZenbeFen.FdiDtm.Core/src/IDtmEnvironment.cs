using ZenbeFen.FdiDtm.Common;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>
    /// The environment of an FDI DTM instance: the service environment plus the FDT component that hosts the
    /// DTM and the active device type.
    /// </summary>
    public interface IDtmEnvironment : IDtmServiceEnvironment
    {
        IDtmComponent DtmComponent { get; set; }
        DtmInitData DtmInitData { get; set; }
        EddGuid ActiveDeviceType { get; }
        ITypeConfiguration ActiveDeviceTypeInfo { get; }
    }
}
