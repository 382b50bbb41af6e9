/*
 * Extends the pending-action dialog with one method that sets a window style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui
{
    public interface IPendingActionDialog2 : IPendingActionDialog
	{
        void SetWindowStyleForPutMessage();
	}
}
