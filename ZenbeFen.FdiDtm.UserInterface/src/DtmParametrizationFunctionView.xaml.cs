/*
 * Code-behind for a XAML-defined view that extends GuiFunctionView and adds nothing beyond loading
 * its markup.
 */
using System.Windows;

namespace ZenbeFen.FdiDtm.UserInterface
{
    using Fdi.Ui;
    using ZenbeFen.FdiDtm.UserInterface.ViewModel;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DtmParametrizationFunctionView.xaml
    /// </summary>
    public partial class DtmParametrizationFunctionView : ZenbeFen.FdiDtm.UserInterface.ViewModel.GuiFunctionView
    {
        public DtmParametrizationFunctionView()
        {
            // Builds the controls declared in the paired XAML; without this call the view shows
            // nothing.
            InitializeComponent();
        }
    }
}
