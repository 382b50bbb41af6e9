/*
 * Exposes IHardwareInformation by forwarding a hardware scan for a given protocol to a lazily
 * resolved CommunicationManager, which the getter hands out as the hardware-information object.
 * BeginHardwareScan starts a scan, and the IAsyncResult it returns is the handle for
 * CancelHardwareScan or for EndHardwareScan, which yields the DeviceScanInfo.
 */
namespace ZenbeFen.FdiDtm.FdtLayer
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using ZenbeFen.Infrastructure.LightInject;

	using Fdt;
	using Fdt.Dtm;

	/// <summary>
	/// HardwareInformationProxy delegates all implementation to the <see cref="IHardwareInformation"/> proxy.
	/// </summary>
	[SuppressMessage( "StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "MEF injection constructor" )]
	internal sealed class HardwareInformationProxy : IHardwareInformation
	{
		private readonly Lazy<CommunicationManager> _CommunicationManager;

		/// <summary>
		/// Injection only stores the Lazy; the manager is built on the first scan call.
		/// </summary>
		public HardwareInformationProxy( [ Inject ]Lazy<CommunicationManager> communicationManager )
		{
			this._CommunicationManager = communicationManager;
		}

		public IHardwareInformation HardwareInformation
		{
			get
			{
				return this._CommunicationManager.Value;
			}
		}

		public IAsyncResult BeginHardwareScan( Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState )
		{
			return this.HardwareInformation.BeginHardwareScan( protocolId, progress, callback, asyncState );
		}

		public void CancelHardwareScan( IAsyncResult asyncResult )
		{
			this.HardwareInformation.CancelHardwareScan( asyncResult );
		}

		public DeviceScanInfo EndHardwareScan( IAsyncResult asyncResult )
		{
			return this.HardwareInformation.EndHardwareScan( asyncResult );
		}
	}
}
