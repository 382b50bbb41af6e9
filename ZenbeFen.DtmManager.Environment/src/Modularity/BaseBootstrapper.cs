using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.Environment.Modularity
{
    /// <summary>
    /// Starts a program made of assemblies: registers the container and the region manager, runs the composition
    /// root of each catalog added in ConfigureAggregateCatalog (in the order added, so a later one may replace an
    /// earlier registration), creates and shows the shell, then initializes every module of the catalogs.
    /// </summary>
    public abstract class BaseBootstrapper
    {
        private readonly List<AssemblyCatalog> _Catalogs = new List<AssemblyCatalog>();

        protected BaseBootstrapper()
        {
            Container = new ServiceContainer();
        }

        public IServiceContainer Container { get; protected set; }

        public ILoggerFacade LoggerFacade { get; protected set; }

        public object Shell { get; private set; }

        /// <summary>
        /// The main window, or null where the run has none.
        /// </summary>
        protected abstract object CreateShell();

        protected abstract void ConfigureAggregateCatalog();

        protected void AddCatalog(AssemblyCatalog catalog)
        {
            _Catalogs.Add(catalog);
        }

        public virtual void Run()
        {
            Container.RegisterInstance<IServiceContainer>(Container);
            Container.RegisterInstance<IServiceFactory>(Container);
            Container.RegisterInstance<IServiceRegistry>(Container);
            Container.Register<IRegionManager, RegionManager>(new PerContainerLifetime());

            ConfigureAggregateCatalog();
            foreach (var catalog in _Catalogs)
            {
                foreach (var root in catalog.GetImplementations<ICompositionRoot>())
                {
                    ((ICompositionRoot)Activator.CreateInstance(root)).Compose(Container);
                }
            }
            LoggerFacade = Container.TryGetInstance<ILoggerFacade>();

            Shell = CreateShell();
            if (Shell != null)
            {
                ShowShell(Shell);
            }

            var modules = _Catalogs.SelectMany(c => c.GetImplementations<IModule>()).ToList();
            foreach (var module in modules)
            {
                Container.Register(module, module, new PerContainerLifetime());
            }
            foreach (var module in modules)
            {
                ((IModule)Container.GetInstance(module)).Initialize();
            }
        }

        private static void ShowShell(object shell)
        {
            var window = (Window)shell;
            System.Windows.Application.Current.MainWindow = window;
            window.Show();
        }

        /// <summary>
        /// Shows an exception the run could not handle; the base logs it, a bootstrapper with a shell also shows it
        /// there.
        /// </summary>
        public virtual void ShowDiagnostic(Exception exception)
        {
            LoggerFacade?.Debug("Diagnostic shown", exception);
        }

        /// <summary>
        /// Ends the application with the exit code.
        /// </summary>
        protected virtual void Shutdown(int exitCode)
        {
            System.Windows.Application.Current.Shutdown(exitCode);
        }
    }
}
