/*
 * Lets the user pick one license file and reads its details through ILicenseService, or opens the
 * download site through Process.Start. ImportSources uses the same extension as the file dialog.
 * AddFileForImport replaces its contents with the chosen file, and Init empties it again. After
 * the license is extracted, the step's State becomes Complete.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.View.ViewModels.Import.LicenseSteps
{
    internal class LocationStepViewModel : BaseStepViewModel
    {
        private readonly ILicenseService _LicenseService;

        public override int OrderHint => 1;

        public ImportSourceCollection ImportSources { get; }

        public LicenseFileDetails License { get; private set; }

        public string DownloadLocation => "www.catalog-site.example/library";

        /// <summary>
        /// Prefixes the scheme so Process.Start receives a full address rather than a bare host
        /// path.
        /// </summary>
        public string DownloadSite => "https://" + DownloadLocation;

        public ICommand SelectFileCommand { get; }

        public ICommand DownloadCommand { get; }

        public LocationStepViewModel(ILicenseService licenseService, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _LicenseService = licenseService;
            Text = LocalizationHelper.L("Location");
            ImportSources = new ImportSourceCollection("*.idtml");
            SelectFileCommand = new Command(OnSelectFileCommand)
            {
                IsEnabled = true
            };
            DownloadCommand = new Command(OnDownloadCommand)
            {
                IsEnabled = true
            };
        }

        private void OnDownloadCommand()
        {
            try
            {
                Process.Start(DownloadSite);
            }
            catch (Exception ex)
            {
                // The address goes into the log message so a failed start can be traced.
                base.LoggerFacade.Error("Error while starting process '" + DownloadSite + "'", ex);
            }
        }

        private void OnSelectFileCommand()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                Filter = "(*.idtml)|*.idtml"
            };
            // Cancelling leaves the current selection and License untouched.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            AddFileForImport(openFileDialog.FileName);
        }

        public async void AddFileForImport(string licenseFile)
        {
            // Replacing rather than appending keeps a single source, and the license is then read
            // from the first scanned file.
            ImportSources.Clear();
            ImportSources.Add(new ImportSourceViewModel(licenseFile, true));
            ImportSources.ScanFiles();
            License = await _LicenseService.ExtractLicenseFromFileAsync(ImportSources.ScannedFiles.First());
            // State is set only after the awaited extraction finishes, so the step is not marked
            // complete before License holds the result.
            base.State = StepState.Complete;
        }

        internal override void Init()
        {
            base.Init();
            // Clearing here drops a file chosen in an earlier run.
            ImportSources.Clear();
        }
    }
}
