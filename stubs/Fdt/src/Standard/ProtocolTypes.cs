// Stands in for: FDT 2 .NET standard, protocol-specific data types (Fdt.Datatypes.*, Fdt.Dtm.Hart/Profibus/Profinet).
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Datatypes.Hart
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
    public class HartDeviceScanInfo : FdtDatatype<HartDeviceScanInfo>
    {
    }
}

namespace Fdt.Datatypes.Profibus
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
    public class ProfibusDatatype : FdtDatatype<ProfibusDatatype>
    {
    }

    [DataContract]
    public class ProfibusDatatypeInfo : FdtDatatype<ProfibusDatatypeInfo>
    {
    }
}

namespace Fdt.Dtm.Profibus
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
    public class ProfibusBaseIdentInfo : ProtocolDeviceIdentInfo
    {
    }

    [DataContract]
    public class ProfibusDeviceIdentInfo : ProfibusBaseIdentInfo
    {
    }

    [DataContract]
    public class ProfibusDeviceScanInfo : FdtDatatype<ProfibusDeviceScanInfo>
    {
    }
}

namespace Fdt.Dtm.Profinet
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
    public class PnDeviceIdentInfo : ProtocolDeviceIdentInfo
    {
    }
}
