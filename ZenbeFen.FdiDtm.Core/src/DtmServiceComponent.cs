using Fdt.Dtm.CommonComponent.Contract;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>
    /// The base class for all DTM services. 
    /// <strong>Requires <see cref="IDtmEnvironment"/>.</strong>
    /// </summary>
    internal abstract class DtmServiceComponent : DtmService
    {
        #region Constructor

        /// <summary>
        /// <inheritdoc cref="DtmService.DtmService"/>
        /// </summary>
        /// <param name="env"> <inheritdoc cref="DtmService.DtmService"/></param>
        protected DtmServiceComponent(IDtmEnvironment env) : base(env)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The cast holds while the environment is an IDtmEnvironment; assigning another
        /// IDtmServiceEnvironment through ServiceEnv makes this getter throw InvalidCastException.
        /// </summary>
        internal IDtmEnvironment Env { get => (IDtmEnvironment)ServiceEnv; set => ServiceEnv = value; }

        /// <summary>
        /// Shortcut to the FDI DTM environment.
        /// </summary>
        protected DtmInitData DtmInitData => Env.DtmInitData;

        /// <summary>
        /// Shortcut to the FDI DTM environment.
        /// </summary>
        protected IDtmComponent DtmComponent => Env.DtmComponent;

        /// <summary>
        /// Shortcut to the FDI DTM environment.
        /// </summary>
        protected EddGuid ActiveDeviceType => Env.ActiveDeviceType;

        #endregion
    }
}
