namespace ZenbeFen.DtmTransparentProxy
{
    using System;
    using System.Runtime.InteropServices;
    using Jigfdt.Fdt100;

    /// <summary>
    /// Class manages the runtime information regarding, actual Frame application...
    /// </summary>
    [ComVisible(false)]
    public sealed class RuntimeInformation
    {

        #region--- Flags ---

        /// <summary>
        /// Flags indicating which interfaces are implemented by frame application
        /// </summary>
        [Flags]
        public enum SupportedInterfacesFlags
        {
            /// <summary>
            /// Indicates, that 'IDtmEvents' is supported by frame application.
            /// </summary>
            IDtmEvents = 1,

            /// <summary>
            /// Indicates, that IDtmAuditTrailEvents is supported by frame application.
            /// </summary>
            IDtmAuditTrailEvents = 2,

            /// <summary>
            /// Indicates, that IDtmChannel is supported by frame application.
            /// </summary>
            IDtmChannel = 4
        }

        #endregion

        #region --- Private static variables ---

        /// <summary>
        /// Counter for all created RuntimeInformation instances.
        /// </summary>
        private static int _NextInstanceId = 0;
        #endregion

        #region --- Private member ---

        /// <summary>
        /// Taken from a static counter that is incremented without a lock, so ids are unique only
        /// while instances are created on one thread.
        /// </summary>
        private readonly int _InstanceId;                 // Instance ID

        private string _SystemTag;                        // Currently tag
        private object _FrameApplication;                 // Reference to frame application ...
        private IDtmEvents _IDtmEvents;                   // Reference to frame application als 'IDtmEvents'
        private IDtmAuditTrailEvents _IDtmAuditTrailEvents; // Reference to frame application als 'IDtmAuditTrailEvents'    

        #endregion

        #region --- Public member ---

        public readonly RuntimeConfiguration RuntimeConfiguration;
        public int LanguageIdentifier;                        // Currently language identifier
        public readonly InterpreterDtmContainer InterpreterDtmContainer; // Reference to interface container
        public readonly ExceptionsHandler ExceptionsHandler;   // Exception handler management
        #endregion

        #region --- Public Properties ---

        /// <summary>
        /// Current Tag, that is handled by an instance of the DTMprxy.
        /// </summary>
        public string SystemTag
        {
            // The tag is mirrored into the exceptions handler so its reports carry the same tag;
            // set it only through this property to keep the two in step.
            set
            {
                this._SystemTag = value;
                this.ExceptionsHandler._SystemTag = value;
            }

            get
            {
                return this._SystemTag;
            }
        }

        // <summary>
        // Returns the supported interfaces of the referenced frame application.
        // </summary>
        public SupportedInterfacesFlags SupportedInterfaces { get; private set; }

        /// <summary>
        /// Returns the referenced frame application as 'IDtmAuditTrailEvents'
        /// <para> 'null' in case the 'IDtmAuditTrailEvents' interface is not supported. </para>
        /// </summary>  
        public IDtmAuditTrailEvents FrameApplicationAsIDtmAuditTrailEvents
        {
            get
            {
                return this._IDtmAuditTrailEvents;
            }
        }

        /// <summary>
        /// Returns the referenced frame application as 'IDtmEvents'
        /// <para> 'null' in case the 'IDtmEvents' interface is not supported.  </para>
        /// </summary>
        public IDtmEvents FrameApplicationAsIDtmEvents
        {
            get
            {
                return this._IDtmEvents;
            }
        }

        /// <summary>
        /// Reference to frame application.
        /// </summary>
        public IFdtContainer FrameApplication
        {
            // Flags are only ever added here, never cleared, so setting null or a frame with fewer
            // interfaces keeps the earlier bits in SupportedInterfaces while the interface
            // references become null.
            set
            {
                // Save originial frame application.
                this._FrameApplication = value;
                this.ExceptionsHandler._FrameApplication = value;    // for ExceptionsHandler
                // Determinate for for every optional interface whether the frame application is supporting it or not.
                this._IDtmEvents = value as IDtmEvents;
                this._IDtmAuditTrailEvents = value as IDtmAuditTrailEvents;
                if (this._IDtmEvents != null)
                {
                    this.SupportedInterfaces |= SupportedInterfacesFlags.IDtmEvents;                    
                }
                if (this._IDtmAuditTrailEvents != null)
                {
                    this.SupportedInterfaces |= SupportedInterfacesFlags.IDtmAuditTrailEvents;                    
                }
            }

            // This cast throws if the stored object is not an IFdtContainer; null passes through
            // as null.
            get
            {
                return (IFdtContainer)this._FrameApplication;
            }
        }
        #endregion

        #region --- Constructors ---

        /// <summary>
        /// Initialises a new instance of the 'RuntimeInformation' class .
        /// </summary>
        /// <remarks>
        /// Initial values are set.
        /// </remarks>
        /// <param name="runtimeConfiguration">
        /// Runtime configuration.
        /// </param>
        public RuntimeInformation(RuntimeConfiguration runtimeConfiguration)
        {
            // Post-increment, so the first instance gets 0.
            this._InstanceId = _NextInstanceId++;

            this.RuntimeConfiguration = runtimeConfiguration;
            this.LanguageIdentifier = 0;
            // The container receives this instance while the constructor is still running, so
            // ExceptionsHandler and the tag are not yet set at that point.
            this.InterpreterDtmContainer = new InterpreterDtmContainer(this);
            this.ExceptionsHandler = new ExceptionsHandler();

            this._SystemTag = string.Empty;
        }
        #endregion

        #region --- Public methods ---

        /// <summary>
        /// Sets all environment information dependent member variables back to default.
        /// </summary>
        public void ClearEnvironmentInformation()
        {
            // Goes through both setters so the exceptions handler is cleared too; the
            // supported-interface flags stay as they were.
            this.SystemTag = string.Empty;
            this.FrameApplication = null;
        }
        #endregion
    }
}
