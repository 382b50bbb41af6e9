using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZenbeFen.DtmManager.View.Helpers;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Views
{
    /// <summary>
    /// The list of device types (imported FDI packages); FDI packages dragged onto it start their import.
    /// </summary>
    internal partial class DeviceTypesView : UserControl
    {
        public DeviceTypesView(DeviceTypesViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public DeviceTypesViewModel ViewModel { get; }

        /// <summary>
        /// Package files open the drop overlay; anything else switches to the licence list.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            List<string> files = DragHelper.GetFilesFromDraggedObjects(e.Data);

            if (DragHelper.AreFilesCorrectForCurrentTab(files, DraggedEntityType.Package))
            {
                ViewModel.ShowDraggingPackagesControl(files);
            }
            else
            {
                ViewModel.SetLicenseView();
            }
        }
    }
}
