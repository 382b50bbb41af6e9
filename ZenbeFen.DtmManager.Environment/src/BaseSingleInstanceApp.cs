using System.Reflection;
using System.Threading;
using System.Windows;

namespace ZenbeFen.DtmManager.Environment
{
    /// <summary>
    /// The application class of a program that runs once per user session: a second start, while the first one
    /// holds the named mutex, ends at once with exit code 1.
    /// </summary>
    public class BaseSingleInstanceApp : System.Windows.Application
    {
        private Mutex _InstanceMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            var name = Assembly.GetEntryAssembly()?.GetName().Name ?? GetType().FullName;
            _InstanceMutex = new Mutex(true, @"Local\" + name, out var createdNew);
            if (!createdNew)
            {
                _InstanceMutex.Dispose();
                _InstanceMutex = null;
                System.Environment.Exit(1);
            }
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_InstanceMutex != null)
            {
                _InstanceMutex.ReleaseMutex();
                _InstanceMutex.Dispose();
            }
            base.OnExit(e);
        }
    }
}
