/*
 * Provides the first wizard step, in which the user picks one .idtms backup file through an
 * open-file dialog. A picked file replaces any earlier one in ImportSources, and the step's state
 * is set from whether the collection holds an entry; Init clears the selection.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession.Steps
{
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Environment.Mvvm;
    using ZenbeFen.DtmManager.View.ViewModels.Import;
    using System.Windows.Forms;
    using System.Windows.Input;

    internal class LocationStepViewModel : BaseStepViewModel
    {
        public LocationStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Location");

            ImportSources = new ImportSourceCollection("*.idtms");
            SelectFileCommand = new Command(new System.Action(this.OnSelectFileCommand)) { IsEnabled = true };
        }

        public override int OrderHint => 1;

        public ImportSourceCollection ImportSources { get; }

        public ICommand SelectFileCommand { get; }

        private void OnSelectFileCommand()
        {
            // Multiselect is off and the filter allows only .idtms files, which matches
            // ImportSources holding a single source.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                Filter = "(*.idtms)|*.idtms"
            };

            // On any result other than OK, the earlier selection and step state are kept as they
            // were.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            ImportSources.Clear();
            ImportSources.Add(new ImportSourceViewModel(openFileDialog.FileName, true));
            State = ImportSources.Count > 0 ? StepState.Complete : StepState.Incomplete;
        }

        internal override void Init()
        {
            base.Init();

            // Drops the previous file, so a new wizard run begins without a selection.
            ImportSources.Clear();
        }
    }
}
