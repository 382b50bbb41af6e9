namespace ZenbeFen.DtmManager.View.Views
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using ZenbeFen.DtmManager.View.Helpers;
    using ZenbeFen.DtmManager.View.ViewModels;

    /// <summary>
    /// Interaction logic for DeviceLicensesView.xaml
    /// </summary>
    internal partial class DeviceLicensesView : UserControl
    {
        /// <summary>
        /// The _view model.
        /// </summary>
        private DeviceLicensesViewModel _ViewModel;
        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        private DeviceLicensesViewModel ViewModel
        {
            get
            {
                return this._ViewModel;
            }
            set
            {
                this._ViewModel = value;
                // The setter keeps DataContext in step with the view model, so bindings always see
                // the current one.
                this.DataContext = this.ViewModel;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLicensesView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public DeviceLicensesView(DeviceLicensesViewModel viewModel)
        {
            this.InitializeComponent();
            // InitializeComponent runs first so the DataContext set here reaches the controls
            // already built.
            this.ViewModel = viewModel;
        }

        /// <summary>
        /// Occurs when [drag enter].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            // Files are read on entry; license files open the licenses drag control, anything
            // else, even no files, falls back to the package view.
            List<string> files = DragHelper.GetFilesFromDraggedObjects(e.Data);

            if (DragHelper.AreFilesCorrectForCurrentTab(files, DraggedEntityType.License))
            {
                this.ViewModel.ShowDraggingLicensesControl(files);
            }
            else
            {
                this.ViewModel.SetPackageView();
            }
        }
    }
}
