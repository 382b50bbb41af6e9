using System.ComponentModel;
using System.Threading;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.UIThread
{
    /// <summary>
    /// Manager for the GUI thread asynchronous invoking.
    /// It allows call methods in an other thread as asynchronous.
    /// Ussualy it's recomended to invoke methods in the thread where their instance was created..
    /// </summary>
    /// <remarks>InterpreterDtm.UserInterface calls the class via IFdiDtmGuiThreadCallback.
    /// When sessionSystem has been created the instance of manager class has been registered and it's <see cref="ISynchronizeInvoke"/> method can be used.</remarks>
    internal sealed class GuiThreadExecutionManager
    {
        /// <summary>
        /// GUI thread identifier.
        /// </summary>
        private readonly int _GuiThreadId;

        /// <summary>
        /// Provider for the execution engine.
        /// </summary>
        private readonly GuiThreadExecutionProvider _GuiThreadExecutionProvider;

        /// <summary>
        /// This constructor must run on the UI thread, because the thread that builds the manager
        /// is recorded as the GUI thread.
        /// </summary>
        public GuiThreadExecutionManager([Inject] IDtmAdapterEnvironment env)
        {
            // get UI thread identifier
            _GuiThreadId = System.AppDomain.GetCurrentThreadId();
            // The adapter instance id becomes the client identifier, and the provider uses it to
            // name the pipe and to tag each signal it sends.
            _GuiThreadExecutionProvider = new GuiThreadExecutionProvider(_GuiThreadId, env.InstanceId.ToString());
        }

        /// <summary>
        /// Gets GUI thread executions provider. Returns <see cref="ISynchronizeInvoke"/> interface.
        /// </summary>
        public ISynchronizeInvoke ExecutionProvider
        {
            get { return _GuiThreadExecutionProvider; }
        }

        /// <summary>
        /// Gets call back for event received from the InterpreterDtm.UserInterface to execute in the main thread (GUI thread).
        /// </summary>
        public IFdiDtmGuiThreadCallback GuiThreadCallback
        {
            get { return _GuiThreadExecutionProvider; }
        }

        /// <summary>
        /// GUI Thread identifier.
        /// </summary>
        public int GUIThreadId
        {
            get { return _GuiThreadId; }
        }

        /// <summary>
        /// Releases resources used by the current instance.
        /// </summary>
        public void Release()
        {
            // Closing the provider also marks it connected, so later BeginInvoke calls never
            // reopen the pipe after release.
            _GuiThreadExecutionProvider.Close();
        }
    }
}
