using System.Windows.Controls;

namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    /// <summary>
    /// Base of the GUI function views (the XAML roots of the function screens). The view model reaches the view
    /// through <see cref="IGuiFunctionView"/>: its dispatcher and whether it takes input.
    /// </summary>
    public class GuiFunctionView : UserControl, IGuiFunctionView
    {
    }
}
