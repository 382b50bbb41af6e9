using System;
using System.Windows;

namespace Fdi.Ui
{
	/// <summary>Contains the common members to every user interface context of a device user interface package (hamonized parameter editor (HPE))</summary>
	public interface IEddWindowBase : IDeviceWindowBase, IStatusUi
	{
        /// <summary>
        /// Gets the edit context.
        /// </summary>
        IEditContext EditContext { get; }

        /// <summary>
        /// Notifies the environment the user has cancelled the operation.
        /// </summary>
		event EventHandler<System.EventArgs> Cancelled;
	}
}
