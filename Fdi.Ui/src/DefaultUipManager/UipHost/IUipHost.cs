/*
 * Supplies frame and device-access objects and receives unhandled exceptions.
 */
using Fdi.DeviceAccess;
using Fdi.Frame;
using System;

namespace Fdi.Ui.DefaultUipManager.UipHost
{
	public interface IUipHost
	{
		IFrame CreateFrame(IUipHostWindow uipThread);
		IDeviceAccess CreateDeviceAccess();

		void OnUnhandledException(Exception ex);
	}
}
