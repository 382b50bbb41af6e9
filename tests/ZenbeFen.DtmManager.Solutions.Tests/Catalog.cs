using System;
using System.IO;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// A DTM data folder of the test's own (Core/ with a copy of the template catalog database, Catalog/, UIPs/,
    /// Packages/) and the services composed as the program composes them (DataAccess and Solutions composition roots),
    /// with the two locations a DTM install gives (database, data folder) pointed at the temporary folder.
    /// The product settings stay behind their licence check (ProductSettings.idtml and its key resource are not
    /// here): a test that starts behind the check hands the services settings without a licence key, so a
    /// licence file still fails its signature check.
    /// </summary>
    internal sealed class Catalog : IDisposable
    {
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "dtmmanager-test-" + Guid.NewGuid().ToString("N"));
        public ServiceContainer Container { get; private set; }

        private readonly bool _BehindLicenseCheck;

        public Catalog(bool withDatabase = true, bool behindLicenseCheck = true)
        {
            _BehindLicenseCheck = behindLicenseCheck;
            Directory.CreateDirectory(Path.Combine(DataPath, "Core"));
            if (withDatabase)
                File.Copy(Template, DatabasePath);
            Start();
        }

        /// <summary>
        /// Ends the running services and composes new ones over the same data folder, as a new start of the program.
        /// </summary>
        public void Restart()
        {
            Container.Dispose();
            Start();
        }

        private void Start()
        {
            Container = new ServiceContainer();
            Container.RegisterInstance<IServiceContainer>(Container);
            Container.RegisterInstance<IServiceFactory>(Container);
            new ZenbeFen.DtmManager.DataAccess.CompositionRoot().Compose(Container);
            new CompositionRoot().Compose(Container);
            Container.RegisterInstance<IDatabaseLocator>(new Locator(DatabasePath));
            Container.RegisterInstance<IDtmServiceEnvironment>(new Environment { DtmDataPath = DataPath });
            if (_BehindLicenseCheck)
                Container.RegisterInstance(new ProductSettings());
        }

        public static string Template => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseConstants.DatabaseName);

        public string DatabasePath => Path.Combine(DataPath, "Core", DatabaseConstants.DatabaseName);

        public T Get<T>() => Container.GetInstance<T>();

        public void Dispose()
        {
            Container.Dispose();
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }

        private sealed class Locator : IDatabaseLocator
        {
            private readonly string _Path;
            public Locator(string path) { _Path = path; }
            public string GetLocation() => _Path;
        }

        private sealed class Environment : IDtmServiceEnvironment
        {
            public string DtmDataPath { get; set; }
        }
    }
}
