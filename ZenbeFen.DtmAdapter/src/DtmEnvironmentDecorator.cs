/*
 * Adapts the DTM adapter environment to the environment interfaces the FDI DTM core expects.
 * Almost every member forwards straight to the wrapped adapter environment, so reads and writes
 * act on shared adapter state. The exceptions are DtmComponent and DtmInitData, which are stored
 * only in this object. Release drops the wrapped reference, and after that any forwarding member
 * throws NullReferenceException.
 */
namespace ZenbeFen.DtmAdapter
{
    using System;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
    using IoC = global::LightInject.IServiceContainer;
    using EddGuid = ZenbeFen.FdiDtm.Common.EddGuid;

    /// <summary>
    /// Decorates the <see cref="IDtmAdapterEnvironment"/> as <see cref="IDtm"/> environment
    /// </summary>
    internal class DtmEnvironmentDecorator : FdiDtm.Core.IDtmEnvironment, FdiDtm.Core.IDtmServiceEnvironment
    {
        /// <summary>
        /// This is the single source for all forwarded members, and it is null once Release has
        /// run.
        /// </summary>
        private IDtmAdapterEnvironment AdapterEnv { get; set; }

        #region IDtmEnvironment

        public DtmEnvironmentDecorator(IDtmAdapterEnvironment env)
        {
            this.AdapterEnv = env;

        }

        public FdiDtm.Core.DtmInstanceId InstanceId => this.AdapterEnv.InstanceId;

        public Guid DtmSystemTag => this.AdapterEnv.DtmSystemTag;

        public IoC IoC => this.AdapterEnv.IoC;

        public FdiDtm.Core.ILocalizer Localizer => this.AdapterEnv.Localizer;

        public string DtmRootPath
        {
            get
            {
                return this.AdapterEnv.DtmRootPath;
            }

            set
            {
                this.AdapterEnv.DtmRootPath = value;
            }
        }

        public string DtmDataPath
        {
            get
            {
                return this.AdapterEnv.DtmDataPath;
            }

            set
            {
                this.AdapterEnv.DtmDataPath = value;
            }
        }

        public IDtmLogger Logger
        {
            get
            {
                // The cast selects the IDtmServiceEnvironment member of the adapter environment,
                // so the logger is the same one assigned in NewInstance.
                return ((FdiDtm.Core.IDtmServiceEnvironment)this.AdapterEnv).Logger;
            }

            set
            {
                ((FdiDtm.Core.IDtmServiceEnvironment)this.AdapterEnv).Logger = value;
            }
        }

        public IDtmOperationController AsyncOperation
        {
            get
            {
                return ((FdiDtm.Core.IDtmServiceEnvironment)this.AdapterEnv).AsyncOperation;
            }
            set
            {
                ((FdiDtm.Core.IDtmServiceEnvironment)this.AdapterEnv).AsyncOperation = value;
            }
        }

        /// <summary>
        /// Ids come from the adapter environment, so ids taken through this decorator and ids taken
        /// directly from the adapter share one sequence.
        /// </summary>
        public int NewAsyncOperationId()
        {
            return ((FdiDtm.Core.IDtmServiceEnvironment)this.AdapterEnv).NewAsyncOperationId();
        }

        public void Release()
        {
            // Only the reference is cleared: the adapter environment's events and lazies are not
            // disposed here and stay owned by that environment.
            this.AdapterEnv = null;
        }

        #endregion

        #region IDtmComponentEnvironment

        /// <summary>
        /// Gets the language of the DTM.
        /// </summary>
        public string DtmLanguage
        {
            get
            {
                return this.AdapterEnv.DtmLanguage;
            }

            set
            {
                this.AdapterEnv.DtmLanguage = value;
            }
        }

        /// <summary>
        /// The FDT 2 DTM's component and its init data: the DTM's services set them when it is initialized and read
        /// them from this environment.
        /// </summary>
        public IDtmComponent DtmComponent { get; set; }

        /// <summary>
        /// Unlike the forwarded members, this value and DtmComponent live only in this decorator,
        /// so a new decorator starts with both unset.
        /// </summary>
        public FdiDtm.Core.DtmInitData DtmInitData { get; set; }

        public FdiDtm.Common.EddGuid ActiveDeviceType
        {
            get
            {
                // This throws NullReferenceException while the adapter's
                // ActiveDeviceTypeConfiguration is still null, which is its state right after
                // construction.
                return this.AdapterEnv.ActiveDeviceType;
            }
        }

        public ITypeConfiguration ActiveDeviceTypeInfo 
        {
            get
            {
                // This returns the same configuration object the adapter environment holds,
                // exposed only through its ITypeConfiguration view.
                return AdapterEnv.ActiveDeviceTypeConfiguration;
            }
        }

        #endregion
    }
}
