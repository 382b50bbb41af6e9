using System;
using System.IO;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Solutions;
using ZenbeFen.DtmManager.Solutions.Tests;
using ZenbeFen.DtmManager.View.ViewModels.Options.ExportSession.Steps;
using Xunit;
using ImportStepViewModel = ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession.Steps.ImportStepViewModel;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// The last step of the session wizards (options menu): the export step shows what the export wrote and its
    /// result; the import step shows why a session file was refused.
    /// </summary>
    public class SessionWizardTests
    {
        private sealed class StepProgress : IProgress<BackupProgressItem>
        {
            private readonly Action<BackupProgressItem> _Report;
            public StepProgress(Action<BackupProgressItem> report) { _Report = report; }
            public void Report(BackupProgressItem value) => _Report(value);
        }

        [Fact]
        public void TheExportStepShowsTheCountsAndTheResult()
        {
            using (var catalog = new Catalog())
            {
                Assert.True(Packages.Import(catalog, FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"))).IsSuccess);
                var step = new ExportStepViewModel(null, new EventAggregator());
                step.OnNavigateTo(null);

                var result = catalog.Get<IBackupService>().SaveAsync(Path.Combine(catalog.DataPath, "session.idtms"), new StepProgress(step.OnProgressChanged)).Result;
                step.BackupResult = result;

                Assert.True(step.BralaTiasCountActive && step.UipsCountActive && step.LicensesCountActive);
                Assert.Equal((1, 0, 0), (step.BralaTiasCount, step.UipsCount, step.LicensesCount));
                Assert.False(step.IsFailed);
                Assert.Equal(result.Code.ToString(), step.Message);
            }
        }

        [Fact]
        public void TheImportStepShowsWhyASessionFileIsRefused()
        {
            using (var catalog = new Catalog())
            {
                var broken = FdiPackageFile.Write(Path.Combine(catalog.DataPath, "in"), "no-session");
                var step = new ImportStepViewModel(null, new EventAggregator());
                step.OnNavigateTo(null);

                step.BackupResult = catalog.Get<IBackupService>().RestoreAsync(broken, new Notificator(), new StepProgress(step.OnProgressChanged)).Result;

                Assert.True(step.IsFailed, step.BackupResult.Code.ToString());
                Assert.NotEqual(step.BackupResult.Code.ToString(), step.Message);
            }
        }
    }
}
