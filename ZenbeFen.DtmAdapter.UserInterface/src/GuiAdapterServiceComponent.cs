using System.Diagnostics;
using ZenbeFen.DtmAdapter.Core;

namespace ZenbeFen.DtmAdapter.UserInterface
{
    /// <summary>
    ///   Represents a base class for service components.
    /// </summary>
    public abstract class GuiAdapterServiceComponent : DtmAdapterService
    {
        internal GuiAdapterServiceComponent(IGuiAdapterEnvironment env) : base(env)
        {

        }

        /// <summary>
        ///   Gets or sets instance environment.
        /// </summary>
        internal IGuiAdapterEnvironment Env
        {
            // The cast assumes ServiceEnv always holds an IGuiAdapterEnvironment; setting any
            // other kind through the base makes this getter throw.
            [DebuggerStepThrough]
            get => (IGuiAdapterEnvironment) ServiceEnv;
            set => ServiceEnv = value;
        }
    }
}
