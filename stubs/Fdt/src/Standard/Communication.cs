// Stands in for: FDT 2 .NET standard, Fdt.Communication(.Hart/.Profibus/.Profinet): connect, transaction and abort data objects.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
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

    public delegate void AbortCallback(AbortMessage abortMessage);

    [DataContract]
    public class AbortMessage : FdtDatatype<AbortMessage>
    {
    }

    [DataContract]
    public class ConnectRequest : FdtDatatype<ConnectRequest>
    {
    }

    [DataContract]
    public class ConnectResponse : FdtDatatype<ConnectResponse>
    {
    }

    [DataContract]
    public class DisconnectRequest : FdtDatatype<DisconnectRequest>
    {
    }

    [DataContract]
    public class DisconnectResponse : FdtDatatype<DisconnectResponse>
    {
    }

    [DataContract]
    public class TransactionRequest : FdtDatatype<TransactionRequest>
    {
    }

    [DataContract]
    public class TransactionResponse : FdtDatatype<TransactionResponse>
    {
    }

    [DataContract]
    public class CommunicationError : FdtDatatype<CommunicationError>
    {
    }

    public interface ICommunication
    {
    }

    public enum DeviceTypeCheckResult
    {
        Continue,
        Abort,
    }
}

namespace Fdt.Communication.Hart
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
    public class HartConnectRequest : ConnectRequest
    {
    }

    [DataContract]
    public class HartTransactionResponse : TransactionResponse
    {
    }
}

namespace Fdt.Communication.Profibus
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
    public class Dpv1ConnectResponse : ConnectResponse
    {
    }

    [DataContract]
    public class Dpv1DisconnectRequest : DisconnectRequest
    {
    }

    [DataContract]
    public class Dpv1ReadResponse : TransactionResponse
    {
    }
}

namespace Fdt.Communication.Profinet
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
    public class PnResponseError : FdtDatatype<PnResponseError>
    {
    }
}
