// Stands in for: FDT 2 .NET standard, the members of Fdt.Dtm.IDtm (an FDT 2 DTM as its frame sees it) and the
// function and online-state notifications it raises; read by the DTM adapter (001), which is the FDT 2 DTM's frame.
namespace Fdt.Dtm
{
    using System;
    using Fdt.Communication;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.Network;
    using Fdt.Frame;
    using Fdt.Frame.Storage;

    /// <summary>The DTM's connection state changed (with the error that caused it, if any).</summary>
    public delegate void OnlineStateChangedEventHandler(Guid dtmSystemTag, OnlineState onlineState, CommunicationError error);

    public partial interface IDtm
    {
        Guid DtmSystemTag { get; }

        string DtmSystemGuiLabel { get; set; }

        /// <summary>First call: where the DTM is installed, its init data (JSON), its system tag, user and frame.</summary>
        void Init(string dtmRootPath, string initData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame);

        /// <summary>A new instance of the device type, whose data go into <paramref name="dataset"/>.</summary>
        void InitData(Guid deviceTypeId, IDataset dataset);

        /// <summary>An instance whose data the frame stored in <paramref name="dataset"/>.</summary>
        void LoadData(Guid deviceTypeId, IDataset dataset);

        IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndConfiguration(IAsyncResult asyncResult);

        void Run();

        IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndRelease(IAsyncResult asyncResult);

        /// <summary>The frame gives the DTM its parent's communication channel.</summary>
        void EnableCommunication(ICommunicationChannel parentCommunicationChannel, ConnectMode connectMode);

        void DisableCommunication();

        IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndStopCommunication(IAsyncResult asyncResult);

        event OnlineStateChangedEventHandler OnlineStateChanged;

        IFunctions Functions { get; }

        IReporting Reporting { get; }

        IOnlineOperation OnlineOperations { get; }

        IInstanceData InstanceData { get; }

        IDeviceData DeviceData { get; }

        INetworkData NetworkData { get; }

        IProcessData ProcessData { get; }

        IDtmUiMessaging DtmUiMessaging { get; }
    }
}

namespace Fdt.Dtm.Functions
{
    using System;

    /// <summary>The DTM's function list changed.</summary>
    public delegate void FunctionsChangedEventHandler(Guid dtmSystemTag, FunctionInfo functionInfo);

    /// <summary>The functions a DTM offers its frame.</summary>
    public interface IFunctions
    {
        FunctionInfo FunctionInfo { get; }

        event FunctionsChangedEventHandler FunctionsChanged;
    }
}
