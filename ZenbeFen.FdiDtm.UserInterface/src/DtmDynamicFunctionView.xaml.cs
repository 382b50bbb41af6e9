/*
 * WPF code-behind for a GuiFunctionView subclass whose constructor only loads its XAML-defined
 * content.
 */
using System.Windows;
using Fdi.Ui.View;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;

namespace ZenbeFen.FdiDtm.UserInterface
{   
    /// <summary>
    /// Interaction logic for dtmdynamicfunctionview.xaml
    /// </summary>
    public partial class DtmDynamicFunctionView : GuiFunctionView
    {
        public DtmDynamicFunctionView()
        {
            // Loads the XAML markup and creates its named elements.
            InitializeComponent();
            
        }
    }
}
