namespace ZenbeFen.DtmAdapter
{
    using System;
    using System.Threading;

    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.Station;
    using Fdt.Dtm.CommonComponent.Contract.Internal.Station;

    using ZenbeFen.FdiDtm.Common;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.DtmAdapter.Core;
    using ZenbeFen.DtmAdapter.ProtocolSupport;
    using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Diagnostics;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.TransactionalData.TranscationalTypes;
    using LocaleId = Fdt.Dtm.CommonComponent.Contract.LocaleId;


    using Fdt.Interfaces;

    using FdiStandard = Jigfdt.fdt100;

    /// <summary>
    /// Defines the <see cref="IDtmAdapterEnvironment" />
    /// </summary>
    internal interface IDtmAdapterEnvironment : IDtmAdapterServiceEnvironment, IDtmServiceEnvironment
    {
        /// <summary>
        /// Gets the ActiveDeviceType
        /// </summary>
        EddGuid ActiveDeviceType { get; }

        /// <summary>
        /// Gets or sets the ActiveDeviceTypeConfiguration
        /// </summary>
        DeviceTypeConfiguration ActiveDeviceTypeConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the CreationMode
        /// </summary>
        CreationMode CreationMode { get; set; }

        /// <summary>
        /// Gets or sets the Frame Language Id
        /// </summary>
        int? FrameLanguageId { get; set; }

        /// <summary>
        /// DTM main created ? 
        /// </summary>
        bool IsDtmMainCreated { get; }

        /// <summary>
        /// Reset DTM main
        /// </summary>
        void ResetDtmMain();

        /// <summary>
        /// Gets the DtmMain.
        /// </summary>
        Fdt.Dtm.IDtm DtmMain { get; }

        /// <summary>
        /// Gets or sets the PrivateDialogEnabled
        /// </summary>
        Boolean PrivateDialogEnabled { get; set; }

        /// <summary>
        /// Gets or sets the Fdt12HostTerminated
        /// </summary>
        Boolean Fdt12HostTerminated { get; set; }

        /// <summary>
        /// Gets the active protocol provider
        /// </summary>
        IDtmAdapterCommunicationProtocolProvider ActiveProtocolProvider { get; }

        /// <summary>
        /// Gets the UploadDownloadAndSaveRequestSyncEvent
        /// </summary>
        ManualResetEvent UploadDownloadAndSaveRequestSyncEvent { get; }

        /// <summary>
        /// Gets the OnFunctionChangeWaitEvent
        /// </summary>
        AutoResetEvent OnFunctionChangeWaitEvent { get; }

        /// <summary>
        /// Gets or sets the FrameInfo
        /// </summary>
        String FrameInfo { get; set; }

        /// <summary>
        /// Gets the FDT version of the frame application
        /// </summary>
        Version FrameFdtVersion { get; }
    }

    /// <summary>
    /// Defines the service names
    /// </summary>
    internal static class ServiceName
    {
        /// <summary>
        /// These keys are compared as exact strings, so changing their spelling breaks every lookup
        /// that uses them.
        /// </summary>
        public const String LazyProxy = "LazyProxy";
        public const String Factory = "Factory";
    }
}
