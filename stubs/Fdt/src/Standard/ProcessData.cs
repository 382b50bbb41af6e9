// Stands in for: FDT 2 .NET standard, Fdt.Dtm.IO(.Profibus): process data and IO signals.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Dtm.IO
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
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

    public interface IProcessData
    {
        event ProcessDataChangedEventHandler ProcessDataChanged;
        IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState);
        ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult);
        void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked);
    }

    public delegate void ProcessDataChangedEventHandler(Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIOSignalInfos);

    [DataContract]
    public class ProcessDataInfo : FdtDatatype<ProcessDataInfo>
    {
        [DataMember] public FdtList<ProcessDataItem> ProcessDataItems { get; set; }
    }

    [DataContract]
    [KnownType(typeof(IOSignalInfo))]
    public class ProcessDataItem : FdtDatatype<ProcessDataItem>
    {
        [DataMember] public string Id { get; set; }
    }

    /// <summary>One IO signal of a device: its id, texts, direction and the frame application's tag and lock.</summary>
    [DataContract]
    public class IOSignalInfo : ProcessDataItem
    {
        [DataMember] public string Descriptor { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public SignalType SignalType { get; set; }
        [DataMember] public bool IsLocked { get; set; }
        [DataMember] public string FrameApplicationTag { get; set; }
    }

    [DataContract]
    public class IOSignalInfo<T> : IOSignalInfo
    {
        [DataMember] public T ProtocolSpecificInfo { get; set; }
    }

    public enum SignalType
    {
        Input,
        Output,
    }
}

