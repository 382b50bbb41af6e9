/*
 * Gives a view model access to a view's Dispatcher and lets it toggle the view's enabled state.
 */
using System.Windows.Threading;

namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    public interface IGuiFunctionView
    {
        Dispatcher Dispatcher { get;}
        bool IsEnabled { get; set; }
    }
}
