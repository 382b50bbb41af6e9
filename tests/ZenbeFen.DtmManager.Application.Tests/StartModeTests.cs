/*
 * Checks the program's start: how command-line switches are parsed into AppArguments, and what the
 * upgrade start does. CompositionRoot is composed over a bare container to see which logger an
 * upgrade start gets and that composition fails without arguments. The upgrade handler runs
 * through ExitRecordingBootstrapper over a catalog without a database, ending with 0 when the
 * migration succeeds and with 1 when it fails.
 */
using System;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Application.Infrastructure;
using ZenbeFen.DtmManager.Environment.ArgumentsParser;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Tests;
using Xunit;

namespace ZenbeFen.DtmManager.Application.Tests
{
    /// <summary>
    /// The program's start: its switches, the upgrade start (-u: migration, console log, exit code 0/1).
    /// </summary>
    public class StartModeTests
    {
        /// <summary>
        /// ArgumentsParser fills the instance passed by ref, so an empty argument array leaves
        /// every default in place.
        /// </summary>
        private static AppArguments Parse(params string[] args)
        {
            var arguments = new AppArguments();
            ArgumentsParser.Parse(args, ref arguments);
            return arguments;
        }

        [Fact]
        public void SwitchesAreReadByShortAndFullName()
        {
            // No switches: upgrade off and no localization file.
            var mainWindow = Parse();
            Assert.False(mainWindow.Upgrade);
            Assert.Null(mainWindow.LocalizationFile);

            var upgrade = Parse("-u");
            Assert.True(upgrade.Upgrade);
            Assert.Null(upgrade.LocalizationFile);

            // Switch names are matched regardless of case ("-UPGRADE"), and the word after
            // -Localization is taken as its file.
            var both = Parse("-Localization", "texts/de.csv", "-UPGRADE");
            Assert.Equal("texts/de.csv", both.LocalizationFile);
            Assert.True(both.Upgrade);

            var localization = Parse("-l", "de.csv");
            Assert.Equal("de.csv", localization.LocalizationFile);
            Assert.False(localization.Upgrade);

            // A switch without a value before one with a value does not shift the values.
            var upgradeFirst = Parse("-u", "-Localization", "de.csv");
            Assert.Equal("de.csv", upgradeFirst.LocalizationFile);
            Assert.True(upgradeFirst.Upgrade);
        }

        [Fact]
        public void TheUpgradeStartLogsToTheConsole()
        {
            using (var container = new ServiceContainer())
            {
                // The Log4Net facade registered here must be replaced by a ConsoleLogger when the
                // arguments ask for an upgrade.
                container.Register<ILoggerFacade, Solutions.Log4NetLoggerFacade>();
                container.RegisterInstance(Parse("-u"));

                new CompositionRoot().Compose(container);

                Assert.IsType<ConsoleLogger>(container.GetInstance<ILoggerFacade>());
            }
        }

        [Fact]
        public void TheProgramsCompositionNeedsItsArguments()
        {
            // Without AppArguments in the container, Compose throws a plain Exception with this
            // exact message.
            using (var container = new ServiceContainer())
                Assert.Equal("Application arguments not found", Assert.Throws<Exception>(() => new CompositionRoot().Compose(container)).Message);
        }

        [Fact]
        public void UpgradeEndsWithZeroWhenTheCatalogIsMigrated()
        {
            // Without a database file, the upgrade must bring the catalog to version "1.3" for the
            // check below to pass.
            using (var catalog = new Catalog(withDatabase: false))
            {
                var exitCode = new ExitRecordingBootstrapper(catalog.Container).Start("Upgrade");

                Assert.Equal(0, exitCode);
                catalog.Restart();
                Assert.Equal("1.3", catalog.Get<IDataAccessService>().DataBaseFacade.OptionRepository.Find(o => o.OptionName == "VERSION").Single().OptionValue);
            }
        }

        [Fact]
        public void UpgradeEndsWithOneWhenTheMigrationFails()
        {
            using (var catalog = new Catalog(withDatabase: false))
            {
                // Text that is no database sits at the catalog path, so the migration cannot
                // succeed.
                File.WriteAllText(catalog.DatabasePath, "this is no database");

                var exitCode = new ExitRecordingBootstrapper(catalog.Container).Start("Upgrade");

                Assert.Equal(1, exitCode);
            }
        }
    }
}
