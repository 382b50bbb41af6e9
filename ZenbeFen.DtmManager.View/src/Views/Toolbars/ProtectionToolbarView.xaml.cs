/*
 * Code-behind of the protection password entry in the options menu, which binds the view to the
 * view model it is given.
 */
using System.Windows.Controls;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;

namespace ZenbeFen.DtmManager.View.Views.Toolbars
{
    /// <summary>
    /// Options menu entry: Protection password.
    /// </summary>
    internal partial class ProtectionToolbarView : UserControl
    {
        public ProtectionToolbarView(ProtectionToolbarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
