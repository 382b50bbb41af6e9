/*
 * Collects the sources for an import: .fdix package files picked in a file dialog or passed in,
 * and folders picked in a folder browser. Each source is added to ImportSources, with true passed
 * for files and false for folders. The step becomes Complete once any source exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.View.Helpers;

namespace ZenbeFen.DtmManager.View.ViewModels.Import.PackageSteps
{
    internal class LocationStepViewModel : BaseStepViewModel
    {
        private string _SelectedPath;

        public override int OrderHint
        {
            // Returns 1, the lowest of the three import steps' values.
            get { return 1; }
        }
        public ImportSourceCollection ImportSources { get; }

        public ICommand SelectFolderCommand { get; }

        public ICommand SelectFileCommand { get; }

        public LocationStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Location");
            ImportSources = new ImportSourceCollection("*.fdix");
            SelectFolderCommand = new Command(OnSelectFolderCommand){IsEnabled = true};
            SelectFileCommand = new Command(OnSelectFileCommand) { IsEnabled = true };
        }

        private void OnSelectFileCommand()
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = true,
                Filter = "(*.fdix)|*.fdix"
            };

            // Any result other than OK adds nothing and leaves State as it was.
            if(fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            AddFilesForImport(fileDialog.FileNames);
        }

        public void AddFilesForImport(IEnumerable<string> packageFiles)
        {
            // Paths already present, compared ignoring case, are skipped, so passing the same list
            // twice adds nothing new.
            foreach(string file in packageFiles)
            {
                if(IsFileAlreadyAdded(file))
                {
                    continue;
                }

                ImportSources.Add(new ImportSourceViewModel(file,true));
            }

            // Required is set only when no source exists at all, for example when an empty list
            // arrives before anything was added.
            State = ImportSources.Count > 0 ? StepState.Complete : StepState.Required;
        }

        private bool IsFileAlreadyAdded(string fileName)
        {
            return ImportSources.Any(x => string.Compare(x.Path, fileName, StringComparison.OrdinalIgnoreCase) == 0);
        }

        private void OnSelectFolderCommand()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
            {
                SelectedPath = _SelectedPath
            };
            // Only Cancel aborts; any other dialog result adds the chosen folder.
            if(FolderBrowserHelper.ShowDialog(folderBrowserDialog) == DialogResult.Cancel)
            {
                return;
            }

            // The last folder is remembered as the next dialog's starting point; folders are added
            // without the duplicate check used for files.
            _SelectedPath = folderBrowserDialog.SelectedPath;
            
            ImportSources.Add(new ImportSourceViewModel(_SelectedPath,false));
            State = StepState.Complete;
        }

        internal override void Init()
        {
            base.Init();
            // Clears the sources but keeps the remembered folder for the next dialog.
            ImportSources.Clear();
        }
    }
}
