// Stands in for: FDT 2 .NET standard, namespace Fdt (common data objects: bus categories, references,
// progress, user information). Plain declarations with the members the DTM parts use.
namespace Fdt
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Reports the progress of an asynchronous FDT call.</summary>
    public delegate void ProgressCallback(ProgressInfo progressInfo, object asyncState);

    /// <summary>Reports progress together with a partial result.</summary>
    public delegate void ProgressCallback<T>(ProgressInfo<T> progressInfo, object asyncState);

    [DataContract]
    public class ProgressInfo : FdtDatatype<ProgressInfo>
    {
        public ProgressInfo(int percentComplete)
        {
            PercentComplete = percentComplete;
        }

        [DataMember] public int PercentComplete { get; set; }
        [DataMember] public string Message { get; set; }
    }

    [DataContract]
    public class ProgressInfo<T> : ProgressInfo
    {
        public ProgressInfo(int percentComplete)
            : base(percentComplete)
        {
        }
    }

    /// <summary>A protocol (bus category) a DTM supports.</summary>
    [DataContract]
    public class BusCategory : FdtDatatype<BusCategory>
    {
        public enum CategoryType
        {
            Device,
            FieldBus,
            FieldDevice,
            Cable,
            Radio,
            Online,
            Uri,
        }

        public BusCategory(Guid protocolId, string protocolName)
            : this(protocolId, protocolName, CategoryType.Device)
        {
        }

        public BusCategory(Guid protocolId, string protocolName, CategoryType communicationType)
        {
            ProtocolId = protocolId;
            ProtocolName = protocolName;
            CommunicationType = communicationType;
        }

        [DataMember] public Guid ProtocolId { get; set; }
        [DataMember] public string ProtocolName { get; set; }
        [DataMember] public CategoryType CommunicationType { get; set; }
    }

    /// <summary>Reference to a data item by its id.</summary>
    [DataContract]
    public class IdReference : FdtDatatype<IdReference>
    {
        public IdReference(string id)
        {
            Id = id;
        }

        [DataMember] public string Id { get; set; }
    }

    /// <summary>Application a user interface function belongs to.</summary>
    public enum ApplicationId
    {
        AdjustSetValue,
        AssetManagement,
        AuditTrail,
        Calibration,
        Configuration,
        Diagnosis,
        Force,
        Identify,
        MainOperation,
        NetworkManagement,
        Observe,
        OfflineCompare,
        OfflineParameterize,
        OnlineCompare,
        OnlineParameterize,
        Default,
        Offline,
        Diagnostic,
        ProcessVariables,
    }

    /// <summary>The user working with the frame.</summary>
    [DataContract]
    public class UserInfo : FdtDatatype<UserInfo>
    {
        public enum UserLevel
        {
            User,
            Administrator,
            Observer,
            Operator,
            Maintenance,
            PlanningEngineer,
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public string ProjectName { get; set; }
        [DataMember] public UserLevel Level { get; set; }
    }
}

namespace Fdt.Exceptions
{
    // The FDT exceptions live in namespace Fdt; the parts also import this namespace.
    internal static class NamespaceMarker
    {
    }
}

namespace Fdt.Datatypes.Profinet
{
    using System.Runtime.Serialization;

    /// <summary>One text of a list of texts.</summary>
    [DataContract]
    public class StringCollectionType : FdtDatatype<StringCollectionType>
    {
        [DataMember] public string Value { get; set; }
    }
}
