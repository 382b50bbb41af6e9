using System;
using System.Windows;

namespace Fdi.Ui
{
	/// <summary>Messages shown to the user are content-agnostic in the sense that some text 
	/// content may be shown along with auxiliary information. For instance: A DDM may give 
	/// a message with format "Fault status code {0} received from device at address {1}".
	/// Then the network or device management host may return this text along with 
	/// formatting arguments, for instance "258" and "A0"</summary>
	public interface IMessageBox
	{
		/// <summary>
		/// Identifies the Windows-handle to the MessageBox window. Return IntPtr.Zero if the Windows-handle is not available.
		/// </summary>
		IntPtr Handle { get; }

		/// <summary>
		/// Presents a message and two buttons (namely "OK" and "Cancel") to the user.
		/// </summary>
		/// <param name="continuation">The code to execute when the user response is prompted.</param>
		void ShowDialog(Action<MessageBoxResult> continuation);
	}
}
