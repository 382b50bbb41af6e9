// Stands in for: FDT 2 .NET standard, Fdt.Dtm.DataAccess: instance and device data access.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Dtm.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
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

    public interface IData
    {
        event DataInfoChangedEventHandler DataInfoChanged;
        IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState);
        DataInfo EndGetDataInfo(IAsyncResult asyncResult);
        void CancelGetDataInfo(IAsyncResult asyncResult);
        IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);
        FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult);
        void CancelRead(IAsyncResult asyncResult);
        IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);
        FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult);
        void CancelWrite(IAsyncResult asyncResult);
    }

    public interface IDeviceData : IData
    {
        ModificationInDevice ModifiedInDevice { get; }
        event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;
    }

    public interface IInstanceData : IData
    {
        ModificationInDtm ModifiedInDtm { get; }
        event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;
        event DataInfoChangedEventHandler DataValueChanged;
    }

    [DataContract]
    public class DataInfo : FdtDatatype<DataInfo>
    {
    }

    public delegate void DataInfoChangedEventHandler(Guid dtmSystemTag, FdtList<IdReference> changedAccessibleData);

    [DataContract]
    public class ReadRequest : FdtDatatype<ReadRequest>
    {
    }

    [DataContract]
    public class WriteRequest : FdtDatatype<WriteRequest>
    {
    }

    [DataContract]
    public partial class ResponseInfo : FdtDatatype<ResponseInfo>
    {
    }

    public enum ModificationInDevice
    {
        None,
        NoModificationInDevice,
        MayBeModifiedInDevice,
        ModifiedOnline,
    }

    public enum ModificationInDtm
    {
        Default,
        NoModificationInDtm,
        AllDataLoaded,
        DataModifiedInDtm,
        ValidModified,
    }

    public delegate void ModifiedInDeviceChangedEventHandler(Guid dtmSystemTag, bool modifiedOnline);

    public delegate void ModifiedInDtmChangedEventHandler(Guid dtmSystemTag, ModificationInDtm modificationInDtm);

    public enum DataAccessError
    {
        Unspecific,
    }

    public enum LimitState
    {
        NotLimited,
    }

    public enum QualityIndicator
    {
        Good,
        Uncertain,
        Bad,
    }
}
