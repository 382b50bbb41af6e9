using System;

namespace Fdi.Ui
{
	/// <summary>
	/// Instance of this class is provided to the IDeviceManager.UIPCreated delegate.
	/// </summary>
	public class UipCreatedEventArgs : EventArgs
	{
		private readonly IUipInfo _uipInfo;

		/// <summary>
		/// Use the constructor to create an instance of this class.
		/// </summary>
		/// <param name="uipInfo">
		/// Must not be null.
		/// </param>
		public UipCreatedEventArgs(IUipInfo uipInfo)
		{
			// UipInfo is never null for a constructed instance, so handlers can use it directly.
			if (uipInfo == null)
				throw new ArgumentNullException(nameof(uipInfo));

			_uipInfo = uipInfo;
		}

		/// <summary>
		/// An object of type IUipInfo that was returned by IDeviceManager.CreateUIP()
		/// </summary>
		public IUipInfo UipInfo
		{
			get { return _uipInfo; }
		}
	}
}
