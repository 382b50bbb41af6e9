// Stands in for: FDT 2 .NET standard, Fdt.Dtm.Network(.Hart/.Profibus/.Profinet): network data, addresses and ports.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Dtm.Network
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Reporting;
    using Fdt.Dtm.Ui;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    [DataContract]
    public class AddressInfo : FdtDatatype<AddressInfo>
    {
    }

    public delegate void AddressInfoChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedAddresses);

    [DataContract]
    public class DeviceAddress : FdtDatatype<DeviceAddress>
    {
    }

    [DataContract]
    public class DeviceAddress<T> : DeviceAddress
    {
    }

    public interface INetworkData
    {
        FdtList<BusCategory> ActiveProtocols { get; set; }
        event AddressInfoChangedEventHandler AddressInfoChanged;
        event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;
        AddressInfo GetAddressInfo(Guid protocolId);
        NetworkDataInfo GetNetworkDataInfo(Guid protocolId);
        void SetAddressInfo(AddressInfo deviceAddresses);
        void SetNetworkData(NetworkData networkData);
    }

    public interface IPorts
    {
        IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState);
        PortInfo EndGetPortInfo(IAsyncResult asyncResult);
    }

    public interface INetworkInfoValidation
    {
    }

    [DataContract]
    public class NetworkData : FdtDatatype<NetworkData>
    {
    }

    [DataContract]
    public class NetworkData<T> : NetworkData
    {
    }

    [DataContract]
    public class NetworkDataInfo : FdtDatatype<NetworkDataInfo>
    {
    }

    public delegate void NetworkDataInfoChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedNetworkDataItems);

    [DataContract]
    public class NetworkDataItem : FdtDatatype<NetworkDataItem>
    {
    }

    [DataContract]
    public class PortInfo : FdtDatatype<PortInfo>
    {
    }
}

namespace Fdt.Dtm.Network.Hart
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Reporting;
    using Fdt.Dtm.Ui;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    [DataContract]
    public class HartDeviceAddress : FdtDatatype<HartDeviceAddress>
    {
    }

    [DataContract]
    public class HartDeviceWirelessAddress : FdtDatatype<HartDeviceWirelessAddress>
    {
    }

    [DataContract]
    public class HartNetworkData : FdtDatatype<HartNetworkData>
    {
    }
}

namespace Fdt.Dtm.Network.Profibus
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Reporting;
    using Fdt.Dtm.Ui;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    [DataContract]
    public class ProfibusNetworkData : FdtDatatype<ProfibusNetworkData>
    {
    }
}

namespace Fdt.Dtm.Network.Profinet
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Reporting;
    using Fdt.Dtm.Ui;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    [DataContract]
    public class PnDeviceAddress : FdtDatatype<PnDeviceAddress>
    {
    }

    [DataContract]
    public class PnDeviceNetworkData : FdtDatatype<PnDeviceNetworkData>
    {
    }
}
