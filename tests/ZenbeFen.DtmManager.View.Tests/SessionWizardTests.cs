/*
 * Writes a package file that is not a session backup and restores it through the backup service,
 * with progress reported into the import step. It then checks that the step reports failure with a
 * message other than the raw result code's name.
 */
using System;
using System.IO;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Solutions;
using ZenbeFen.DtmManager.Solutions.Tests;
using Xunit;
using ImportStepViewModel = ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession.Steps.ImportStepViewModel;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The last step of the import session wizard (options menu) shows why a session file was refused.
    /// </summary>
    public class SessionWizardTests
    {
        /// <summary>
        /// Adapts a delegate to IProgress so that RestoreAsync's progress reports go straight to
        /// the step's OnProgressChanged.
        /// </summary>
        private sealed class StepProgress : IProgress<BackupProgressItem>
        {
            private readonly Action<BackupProgressItem> _Report;
            public StepProgress(Action<BackupProgressItem> report) { _Report = report; }
            public void Report(BackupProgressItem value) => _Report(value);
        }

        [Fact]
        public void TheImportStepShowsWhyASessionFileIsRefused()
        {
            using (var catalog = new Catalog())
            {
                var broken = FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), "no-session");
                var step = new ImportStepViewModel(null, new EventAggregator());
                step.OnNavigateTo(null);

                // .Result blocks until the restore completes, so BackupResult is assigned once
                // with the final outcome.
                step.BackupResult = catalog.Get<IBackupService>().RestoreAsync(broken, new Notificator(), new StepProgress(step.OnProgressChanged)).Result;

                Assert.True(step.IsFailed, step.BackupResult.Code.ToString());
                // The code's name is also used as the failure text above; here the step's message
                // must differ from it, so a bare enum name would fail.
                Assert.NotEqual(step.BackupResult.Code.ToString(), step.Message);
            }
        }
    }
}
