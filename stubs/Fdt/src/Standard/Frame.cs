// Stands in for: FDT 2 .NET standard, Fdt.Frame(.Ui/.Storage/.AuditTrail): the services a frame application offers a DTM.
// Plain declarations: only the types and members the DTM parts use.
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
using Fdt.Frame.Ui;
using Fdt.Frame.Storage;
using Fdt.Frame.AuditTrail;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Frame;

namespace Fdt.Frame
{
    public interface IFrame
    {
        IAuditTrail AuditTrail { get; }
        Fdt.Frame.Ui.IFrameUi FrameUi { get; }
        IPhysicalTopology PhysicalTopology { get; }
        IProcessImageValidation ProcessImageValidation { get; }
        ITopology Topology { get; }
        ITrace Trace { get; }
        Version FdtVersion { get; }
    }

    public interface IAuditTrail
    {
        void Notify(FdtList<Fdt.Frame.AuditTrail.AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification);
    }

    public interface ITopology
    {
    }

    public interface IPhysicalTopology
    {
    }

    public interface IProcessImageValidation
    {
    }

    public enum TraceEventType
    {
        Critical = 1,
        Error = 2,
        Warning = 4,
        Information = 8,
        Verbose = 16,
    }
}

namespace Fdt.Frame.Ui
{
    public interface IFrameUi
    {
        IAsyncResult BeginOpenDtmUi(Fdt.Dtm.Functions.UiFunction function, AsyncCallback callback, object asyncState);
        void EndOpenDtmUi(IAsyncResult asyncResult);
        IAsyncResult BeginOpenDtmUiModal(Fdt.Dtm.Functions.UiFunction function, AsyncCallback callback, object asyncState);
        FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult);
        IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState);
        void EndCloseDtmUi(IAsyncResult asyncResult);
        IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback);
        System.Windows.MessageBoxResult ShowMessageBox(string messageBoxText);
        System.Windows.MessageBoxResult ShowMessageBox(string messageBoxText, string caption);
        System.Windows.MessageBoxResult ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button);
        System.Windows.MessageBoxResult ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon);
        System.Windows.MessageBoxResult ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, System.Windows.MessageBoxResult defaultResult);
    }

    /// <summary>Called when the user cancels the operation whose progress is shown.</summary>
    public delegate void CancelEventHandler();

    public interface IProgressUi : IDisposable
    {
        void UpdateProgress(ProgressInfo progressInfo);
    }

    [DataContract]
    public class FunctionResult : FdtDatatype<FunctionResult>
    {
    }
}

namespace Fdt.Frame.Storage
{
    /// <summary>The DTM's persistent data as the frame stores it; changes are made inside transactions.</summary>
    public interface IDataset
    {
        Guid FormatId { get; set; }
        IDataSubsetDictionary InstanceData { get; }
        IDataSubsetDictionary BulkData { get; }
        event TransactionStartedEventHandler TransactionStarted;
        event TransactionCommittedEventHandler TransactionCommitted;
        event TransactionClosedEventHandler TransactionClosed;
        LockResult StartTransaction();
        void CommitTransaction();
        void CloseTransaction(bool commitData);
    }

    public interface IDataSubset
    {
        string Key { get; }
        string Descriptor { get; set; }
        byte[] ReadData();
        void WriteData(byte[] data);
    }

    public interface IDataSubsetDictionary : IEnumerable<KeyValuePair<string, IDataSubset>>
    {
        IDataSubset Add(string key, byte[] data);
        IDataSubset Add(string key, byte[] data, string descriptor);
        bool Remove(string key);
        void Clear();
        bool ContainsKey(string key);
        bool TryGetValue(string key, out IDataSubset dataSubset);
    }

    /// <summary>Whether the frame granted the lock a transaction asked for.</summary>
    [DataContract]
    public class LockResult : FdtDatatype<LockResult>
    {
        public LockResult(bool isLocked)
        {
            IsLocked = isLocked;
        }

        [DataMember] public bool IsLocked { get; set; }
    }

    [DataContract]
    public class DataSubsetInfo : FdtDatatype<DataSubsetInfo>
    {
    }

    public delegate void TransactionStartedEventHandler();

    /// <summary>A transaction on the dataset was committed; the subsets it changed.</summary>
    public delegate void TransactionCommittedEventHandler(FdtList<DataSubsetInfo> subsetsChanged);

    public delegate void TransactionClosedEventHandler();

}

namespace Fdt.Frame.AuditTrail
{
    [DataContract]
    public class AuditTrailNotification : FdtDatatype<AuditTrailNotification>
    {
    }

    [DataContract]
    public partial class FunctionStartNotification : AuditTrailNotification
    {
    }

    [DataContract]
    public partial class FunctionEndNotification : AuditTrailNotification
    {
    }

    [DataContract]
    public partial class GeneralNotification : AuditTrailNotification
    {
    }

    public enum FunctionExecutionResultState
    {
        Succeeded,
        Cancelled,
        Failed,
        Successful,
        Error,
        Aborted,
        Completed,
        FailedException,
    }

    public enum ParameterFilter
    {
        IUpload,
        IDownload,
    }
}
