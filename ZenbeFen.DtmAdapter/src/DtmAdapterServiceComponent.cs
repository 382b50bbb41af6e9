/*
 * Base for adapter services that work on the adapter environment, the wrapped DTM and the DTM
 * state machine. The environment itself is stored by the base class as ServiceEnv, and this class
 * only casts it back. The state machine is resolved once from the IoC container when the component
 * is built.
 */
using ZenbeFen.DtmAdapter.StateMaschine;
using ZenbeFen.Infrastructure.LightInject;
using IoC = global::LightInject.IServiceContainer;


namespace ZenbeFen.DtmAdapter
{
    using Core;
    using Fdt.Dtm;

    /// <summary>
    /// A service component of the IDtmAdapter, participates in the IDtmAdapter life-cycle,
    /// and provides access to the IDtmAdapter-IoC-configured services
    /// </summary>
    public abstract class DtmAdapterServiceComponent : DtmAdapterService
    {
        #region Ctor

        internal DtmAdapterServiceComponent(IDtmAdapterEnvironment env) : base(env)
        {
            this.DtmStateMachine = this.IoC.GetInstance<DtmStateMachine>();
        }
        #endregion

        #region Properties

        internal IDtmAdapterEnvironment Env
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (IDtmAdapterEnvironment)this.ServiceEnv; }
            set { this.ServiceEnv = value; }
        }

        internal IDtm DtmMain
        {
            // This reads through Env every time, so after ResetDtmMain on the environment the next
            // access yields the newly created DTM.
            get { return this.Env.DtmMain; }
        }

        internal DtmStateMachine DtmStateMachine { get; private set; }

        #endregion
    }
}
