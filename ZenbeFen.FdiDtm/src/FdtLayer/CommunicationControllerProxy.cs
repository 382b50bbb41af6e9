/*
 * Exposes ICommunicationController by forwarding each call unchanged to a lazily resolved
 * CommunicationManager, which the getter hands out as the controller. Creating the proxy does not
 * create the manager; the first member call does, through Lazy.Value.
 */
namespace ZenbeFen.FdiDtm.FdtLayer
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using ZenbeFen.Infrastructure.LightInject;

	using Fdt;
	using Fdt.Dtm;
	using Fdt.Dtm.CommonComponent.Contract;

	/// <summary>
	/// Communication controller proxy delegates all implementation to the <see cref="ICommunicationController"/> proxy.
	/// </summary>
	[SuppressMessage( "StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "MEF injection constructor" )]
	internal sealed class CommunicationControllerProxy : ICommunicationController
	{
		/// <summary>
		/// Deferred dependency: Value builds the manager on first use and returns that same
		/// instance on every later access.
		/// </summary>
		private readonly Lazy<CommunicationManager> _CommunicationManager;

		public CommunicationControllerProxy( [ Inject ]Lazy<CommunicationManager> communicationManager )
		{
			this._CommunicationManager = communicationManager;
		}

		public ICommunicationController CommunicationController
		{
			get
			{
				return this._CommunicationManager.Value;
			}
		}

		public void StartCommunication( ConnectMode onlineConnectMode )
		{
			this.CommunicationController.StartCommunication( onlineConnectMode );
		}

		/// <summary>
		/// The IAsyncResult returned here is the handle that must be passed to
		/// EndStopCommunication, which reaches the manager through the same Lazy.
		/// </summary>
		public IAsyncResult BeginStopCommunication( ProgressCallback progress, AsyncCallback callback, object asyncState )
		{
			return this.CommunicationController.BeginStopCommunication( progress, callback, asyncState );
		}

		public void EndStopCommunication( IAsyncResult asyncResult )
		{
			this.CommunicationController.EndStopCommunication( asyncResult );
		}
	}
}
