using System;

namespace Fdi.Ui
{
	/// <summary>
	/// Window hosting a UIP, exposing its info, modality and native handle.
	/// </summary>
	public interface IRemoteUipWindow
	{
        IUipInfo UipInfo { get; }

		/// <summary>
		/// Returns true if uip modal windows are child of another UAP window.
		/// </summary>
		bool IsModal { get; }

		IntPtr WindowHandle { get; }
    }
}
