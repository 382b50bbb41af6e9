namespace ZenbeFen.DtmManager.View.Views
{
    using System.Windows;
    using ZenbeFen.DtmManager.View.ViewModels.Import;

    /// <summary>
    /// Interaction logic for DragAndDropView.xaml
    /// </summary>
    public partial class DragAndDropView
    {
        public DragAndDropControlViewModel ViewModel { get; }

        public DragAndDropView(DragAndDropControlViewModel viewModel)
        {
            this.InitializeComponent();
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
        }


        /// <summary>
        /// Occurs when [preview drag over].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnPreviewDragOver(object sender, DragEventArgs e)
        {
            //No need to continue if drag event isn't files.
            if (e.Data == null
                || !e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Non-file drags keep the default effect, so the drop cursor is left to WPF and
                // other handlers.
                return;
            }

            // Valid file drags are left unhandled so the drop is still allowed; only rejected
            // files are marked below.
            if (ViewModel.AreDraggedObjectsCorrect())
            {
                return;
            }
            // Invalid.
            e.Effects = DragDropEffects.None;
            // Marking the preview event handled with no effect blocks the drop, so OnDrop never
            // runs for files the view model rejects.
            e.Handled = true;
        }

        /// <summary>
        /// Occurs when [drag leave].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnDragLeave(object sender, DragEventArgs e)
        {
            // Lets the view model reset any drag state it set while the files were over the grid.
            this.ViewModel.LeaveDrag();
        }

        /// <summary>
        /// Occurs when dragged object was dropped.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnDrop(object sender, DragEventArgs e)
        {
            //No need to continue if drag event isn't files.
            if (e.Data == null
                || !e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Non-file drops are ignored; ImportFiles reads the dragged files from the view
                // model, not from this event.
                return;
            }

            this.ViewModel.ImportFiles();
        }
    }
}
