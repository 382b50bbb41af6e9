namespace ZenbeFen.DtmAdapter
{
    using System;
    using System.Threading;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Core.Managers;
    using Fdt.Dtm.CommonComponent.Core.SignalExecution;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Managers.LifetimeManagement;
    using Core;
    using IoC = global::LightInject.IServiceContainer;
    using ProtocolSupport;
    using System.Xml;

    /// <summary>
    /// An environment for the <see cref="IDtmAdapter"/> and <see cref="IDtm"/> instances.
    /// </summary>
    /// <remarks>This is the centralised location for shared DTM variables: DTM status and configuration</remarks>
    internal sealed class DtmAdapterEnvironment : DtmAdapterServiceEnvironment, IDtmAdapterEnvironment
    {
        // Injected objects
        private Lazy<IDtm> _DtmMain;
        private Lazy<IDtmAdapterCommunicationProtocolProviderFactory> _ProtocolProviderFactory;

        // private fields
        private ManualResetEvent _UploadDownloadAndSaveRequestSyncEvent;
        private AutoResetEvent _OnFunctionChangeWaitEvent;
        private Version _FdtVersion;

        public string FrameInfo { get; set; } = string.Empty;

        #region Constructor

        public DtmAdapterEnvironment(IoC ioc) : base(ioc)
        {
            // The system tag is the instance's global id, which ties it one-to-one to this DTM
            // instance.
            this.DtmSystemTag = this.InstanceId.GlobalId;
            this.CreationMode = CreationMode.NotYetDetected;
            this.FrameLanguageId = null;
            this.PrivateDialogEnabled = true;
            // Starts as an unknown observer until the frame supplies real user information.
            this.UserInformation = FdtUserInformation.UnknownObserver;
            this.ActiveDeviceTypeConfiguration = null;

            // Resolved as Lazy so the wrapped DTM is not built until DtmMain is first read;
            // ResetDtmMain depends on this.
            this._DtmMain = ioc.GetInstance<Lazy<IDtm>>();
            this._ProtocolProviderFactory = ioc.GetInstance<Lazy<IDtmAdapterCommunicationProtocolProviderFactory>>();

            // Starts signalled, so the first upload, download or save request does not block.
            this._UploadDownloadAndSaveRequestSyncEvent = new ManualResetEvent(true);
            // Starts unsignalled, and each Set releases exactly one waiter.
            this._OnFunctionChangeWaitEvent = new AutoResetEvent(false);
            // This FDT 1.2 default is returned whenever FrameInfo is empty or cannot be parsed.
            this._FdtVersion = new Version(1, 2);
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Creates a new <see cref="IDtmAdapterEnvironment"/> instance.
        /// </summary>
        public static IDtmAdapterEnvironment NewInstance(object entryPoint = null)
        {
            // Generate a new instance id
            var instanceId = new FdiDtm.Core.DtmInstanceId();

            // Test hooks run before the container exists, so a test can inject its own container
            // for this instance id.
            DtmAdapterTestEnvironment.EntryPointCreated.Invoke(instanceId, entryPoint);

            // Build a new, isolated IoC instance for this DTM instance
            var ioc = DtmAdapterTestEnvironment.GetIoC.Invoke(instanceId) ?? DtmAdapterServiceContainer.CreateNew();

            // The instance id has to be registered before the environment is resolved, because the
            // environment constructor reads InstanceId.
            ioc.RegisterInstance(instanceId);

            var env = ioc.GetInstance<IDtmAdapterEnvironment>();

            // The logger has to be set before the deadlock detector and operation manager are
            // built, because both take env.Logger.
            env.Logger = ioc.GetInstance<IDtmLogger>();

            var deadlockDigger = new DeadlockDigger() { DtmComponentType = DtmLoggerInstanceType.Adapter, InstanceId = instanceId.GlobalId };

            ioc.RegisterInstance(deadlockDigger);
            
            var deadlockDetector = new DeadlockDetector(env.Logger, deadlockDigger.PossibleDeadlockDetected, deadlockDigger.UpdateExecutionHistory);
            
            ioc.RegisterInstance(deadlockDetector);

            var operationController = new DtmOperationManager(env.Logger, deadlockDetector, false);

            // Back-reference set after construction, because the digger and the manager each need
            // the other.
            deadlockDigger.DtmOperationController = operationController;

            env.AsyncOperation = operationController;
            
            return env;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Release the environment variables
        /// </summary>
        public override void Release()
        {
            // Release exclusive access to UploadDownloadAndSaveRequest
            if (this._UploadDownloadAndSaveRequestSyncEvent != null)
            {
                // After Release these events are null, so UploadDownloadAndSaveRequestSyncEvent
                // and OnFunctionChangeWaitEvent return null to later callers.
                this._UploadDownloadAndSaveRequestSyncEvent.Dispose();
                this._UploadDownloadAndSaveRequestSyncEvent = null;
            }
            if (this._OnFunctionChangeWaitEvent != null)
            {
                this._OnFunctionChangeWaitEvent.Dispose();
                this._OnFunctionChangeWaitEvent = null;
            }
            this._ProtocolProviderFactory = null;
            this._DtmMain = null;

            // Base release runs last, so the services it tears down stay available while these
            // fields are cleared.
            base.Release();
        }
        #endregion

        #region Public Properties

        public FdiDtm.Common.EddGuid ActiveDeviceType
        {
            get
            {
                // Throws a NullReferenceException while ActiveDeviceTypeConfiguration is still
                // null, which is its value after construction.
                return (FdiDtm.Common.EddGuid)this.ActiveDeviceTypeConfiguration.Identity.Id;
            }
        }

        public DeviceTypeConfiguration ActiveDeviceTypeConfiguration { get; set; }

        public CreationMode CreationMode { get; set; }

        public int? FrameLanguageId { get; set; }

        /// <summary>
        /// Gets or sets the boolean indicating if the PrivateDialog is enabled or disabled
        /// </summary>
        public bool PrivateDialogEnabled { get; set; }

        /// <summary>
        /// Indicates whether the FDT12 Host has been terminated
        /// </summary>
        public bool Fdt12HostTerminated { get; set; }

        /// <summary>
        /// Gets a value indicating whether the wrapped <see cref="IDtm"/> instance has been created.
        /// </summary>
        public bool IsDtmMainCreated => this._DtmMain.IsValueCreated;

        public IDtm DtmMain => this._DtmMain.Value;

        /// <summary>
        /// Gets a <see cref="IDtmAdapterCommunicationProtocolProvider"/> for the active device type.
        /// </summary>
        public IDtmAdapterCommunicationProtocolProvider ActiveProtocolProvider
        {
            get
            {
                // The provider is chosen by the active device type's protocol, so this needs an
                // active device type.
                return this._ProtocolProviderFactory.Value.GetProvider(this.ActiveDeviceType.Protocol);
            }
        }

        public ManualResetEvent UploadDownloadAndSaveRequestSyncEvent
        {
            get
            {
                // The properties is needed to fully inherit from IDtmAdapterEnvironment and to act as a reference type.
                return this._UploadDownloadAndSaveRequestSyncEvent;
            }
        }

        public AutoResetEvent OnFunctionChangeWaitEvent
        {
            get
            {
                // The properties is needed to fully inherit from IDtmAdapterEnvironment and to act as a reference type.
                return this._OnFunctionChangeWaitEvent;
            }
        }

        /// <summary>
        /// Gets the FDT version used by the Frame as <see cref="Version"/>
        /// </summary>
        /// <exception cref="FormatException"></exception>
        /// <exception cref="OverflowException"></exception>
        public Version FrameFdtVersion
        {
            get { return this.GetFrameFdtVersion(); }
        }

        #endregion
        void IDtmAdapterEnvironment.ResetDtmMain()
        {
            if (this.IsDtmMainCreated)
            {
                // invalidate Lazy-Value. Refference to a new object will be generated
                this._DtmMain = this.IoC.GetInstance<Lazy<IDtm>>();
            }
        }

        #region "private"
        private Version GetFrameFdtVersion()
        {
            if (this.FrameInfo == string.Empty)
            {
                // An empty FrameInfo gives the cached version: the FDT 1.2 default, or the last
                // version parsed.
                return this._FdtVersion;
            }
            try
            {
                using (XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(this.FrameInfo)))
                {
                    // External resolution and DTDs are turned off so parsing the frame-supplied
                    // XML does not fetch or expand external content.
                    reader.XmlResolver = null;
                    reader.DtdProcessing = DtdProcessing.Ignore;

                    //The sub xml version shall only be stored as text string without a num expression interpretation.
                    string attributeName;
                    //<FdtVers:FdtVersion major="1" minor="2" release="0" build="0" />
                    attributeName = XmlReaderHelper.SearchForElement(reader, 2, "fdtvers:FDTVersion");
                    if (attributeName != null)
                    {
                        return this._FdtVersion;
                    }

                    attributeName = "major";
                    string major = XmlReaderHelper.GetMandatoryValue(reader, "fdtvers:FDTVersion", attributeName, out string error);
                    if (error != null)
                    {
                        return this._FdtVersion;
                    }

                    attributeName = "minor";
                    string minor = XmlReaderHelper.GetMandatoryValue(reader, "fdtvers:FDTVersion", attributeName, out error);
                    if (error != null)
                    {
                        return this._FdtVersion;
                    }
                    // The cached version is updated step by step, so when a later attribute is
                    // missing the result keeps the parts parsed so far, e.g. 2.1 without release.
                    this._FdtVersion = new Version(Convert.ToInt32(major), Convert.ToInt32(minor));

                    attributeName = "release";
                    string release = XmlReaderHelper.GetMandatoryValue(reader, "fdtvers:FDTVersion", attributeName, out error);
                    if (error != null)
                    {
                        return this._FdtVersion;
                    }
                    this._FdtVersion = new Version(Convert.ToInt32(major), Convert.ToInt32(minor), Convert.ToInt32(release));

                    attributeName = "build";
                    string build = XmlReaderHelper.GetMandatoryValue(reader, "fdtvers:FDTVersion", attributeName, out error);
                    if (error != null)
                    {
                        return this._FdtVersion;
                    }
                    this._FdtVersion = new Version(Convert.ToInt32(major), Convert.ToInt32(minor), Convert.ToInt32(release), Convert.ToInt32(build));
                }
            }
            catch (Exception ex)
            {
                // A non-numeric or overflowing attribute ends up here, and the last cached version
                // is returned.
                this.Logger.LogError(this, ex, "Fail to read FrameInfo data");
                return this._FdtVersion;
            }

            return this._FdtVersion;
        }
        #endregion

    }
}
