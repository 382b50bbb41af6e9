/*
 * Holds the path of the session file to write. Each real change of the path sets the step Complete
 * or Uncomplete, and the wizard's progress depends on that state. The path comes from a save
 * dialog that asks before overwriting and defaults to the idtms extension. Init clears the path
 * for a new run.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Options.ExportSession.Steps
{
    using ZenbeFen.DtmManager.Environment.Interfaces;
    using ZenbeFen.DtmManager.Environment.Localization;
    using ZenbeFen.DtmManager.Environment.Mvvm;
    using ZenbeFen.DtmManager.View.ViewModels.Import;
    using System.Windows.Forms;
    using System.Windows.Input;

    /// <summary>
    /// First export step: choose the session file to write.
    /// </summary>
    internal class LocationStepViewModel : BaseStepViewModel
    {
        private string _FilePath;

        public LocationStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator) : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Location");

            SelectFileCommand = new Command(new System.Action(this.OnSelectFileCommand)) { IsEnabled = true };
        }

        public override int OrderHint => 1;

        public string FilePath
        {
            get => _FilePath;
            set
            {
                // State changes only when the value really changes. A null, empty or whitespace
                // path makes the step Uncomplete.
                if (SetProperty(ref _FilePath, value))
                    State = string.IsNullOrWhiteSpace(value) ? StepState.Uncomplete : StepState.Complete;
            }
        }

        public ICommand SelectFileCommand { get; }

        private void OnSelectFileCommand()
        {
            var saveFileDialog = new SaveFileDialog
            {
                CheckPathExists = true,
                OverwritePrompt = true,
                DefaultExt = "idtms",
                Filter = "(*.idtms)|*.idtms"
            };

            // Cancelling the dialog leaves the previous path and step state as they were.
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            FilePath = saveFileDialog.FileName;
        }

        internal override void Init()
        {
            base.Init();

            // The field is cleared directly, which skips the setter, so State is not recomputed
            // here. The explicit notification still updates the bound controls.
            _FilePath = null;
            OnPropertyChanged(nameof(FilePath));
        }
    }
}
