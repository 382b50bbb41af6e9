using System.Windows;

namespace Fdi.Ui
{
    /// <summary>
    /// Represents an interface for a device edition window which presents Edit model and communicates with the device through an Edit context.
    /// </summary>
	public interface IEddWindow : IEddWindowBase
	{
        /// <summary>
        /// Shows a window with a device edit model in a content control
        /// </summary>
        /// <param name="content">The device edit presentation</param>
        /// <param name="showOkApplyCancel">True if the window shall display buttons for OK and Apply in addition to the Cancel button</param>
        void Show(FrameworkElement content, bool showOkApplyCancel);
	}
}
