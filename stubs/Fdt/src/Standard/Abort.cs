// Stands in for: FDT 2 .NET standard, the abort messages a DTM's communication channel sends when a connection is lost
// (Fdt.Communication and the protocol annexes); used by the DTM adapter's protocol providers (022, 031, 032).
namespace Fdt.Communication
{
    using System.Runtime.Serialization;

    /// <summary>Why a connection was aborted, and for which DTM.</summary>
    [DataContract]
    public class AbortDetails : FdtDatatype<AbortDetails>
    {
        public AbortDetails(string message, string dtmSystemGuiLabel)
        {
            Cause = message;
            DtmSystemGuiLabel = dtmSystemGuiLabel;
        }

        [DataMember] public string Cause { get; set; }
        [DataMember] public string DtmSystemGuiLabel { get; set; }
    }
}

namespace Fdt.Communication.Hart
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class HartAbortMessage : AbortMessage
    {
        public HartAbortMessage(Guid communicationReference, FdtList<AbortDetails> details)
        {
            CommunicationReference = communicationReference;
            Details = details;
        }
    }
}

namespace Fdt.Communication.Profibus
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ProfibusAbortMessage : AbortMessage
    {
        public ProfibusAbortMessage(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }
    }
}

namespace Fdt.Communication.Profinet
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class PnAbortMessage : AbortMessage
    {
        public PnAbortMessage(Guid communicationReference, FdtList<AbortDetails> details)
        {
            CommunicationReference = communicationReference;
            Details = details;
        }
    }
}
