using System.Reflection;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.Application.Tests
{
    /// <summary>
    /// The program's bootstrapper over a container the test composed (the services over a test data folder); the
    /// application's exit (WPF, not here) stands in as the recorded exit code.
    /// </summary>
    internal sealed class ExitRecordingBootstrapper : Bootstrapper
    {
        public int? ExitCode { get; private set; }

        public ExitRecordingBootstrapper(IServiceContainer container)
        {
            Container = container;
            LoggerFacade = container.GetInstance<ILoggerFacade>();
        }

        protected override void Shutdown(int exitCode)
        {
            ExitCode = exitCode;
        }

        /// <summary>
        /// Runs one start mode's handler of the bootstrapper (the part after the composition).
        /// </summary>
        public int? Start(string handler, params object[] args)
        {
            typeof(Bootstrapper).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, args);
            return ExitCode;
        }
    }
}
