using System;
using System.Windows;

namespace Fdi.Ui
{
	/// <summary>
	/// Represents the UI for a device edit window.
	/// </summary>
	public interface IEddDialog : IEddWindowBase
	{
        /// <summary>
        /// Shows the device edit presentation in a window as a modal dialog.
        /// </summary>
        /// <param name="content">A device UI element.</param>
        /// <param name="showOkApplyCancel">true to display the OK and Apply buttons; otherwise, false.</param>
        /// <param name="continuation">Executed when the dialog closes</param>
        void ShowDialog(FrameworkElement content, bool showOkApplyCancel, Action continuation);
	}
}
