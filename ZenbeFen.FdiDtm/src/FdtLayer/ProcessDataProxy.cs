/*
 * Exposes IProcessData by forwarding its calls to a lazily resolved CommunicationManager and
 * relaying the manager's ProcessDataChanged event through a local handler list. The first
 * subscription attaches one forwarding handler to the manager; later subscriptions only join the
 * local list, and each raised event reaches that list with the same arguments.
 */
namespace ZenbeFen.FdiDtm.FdtLayer
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using ZenbeFen.Infrastructure.LightInject;

	using Fdt;
	using Fdt.Dtm.IO;

	/// <summary>
	/// Process data proxy delegates all implementation to the <see cref="IProcessData"/> proxy.
	/// </summary>
	[SuppressMessage( "StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "MEF injection constructor" )]
	internal sealed class ProcessDataProxy : IProcessData
	{
		private readonly Lazy<CommunicationManager> _CommunicationManager;

		private readonly object _EventLock = new object();

		/// <summary>
		/// Subscribers of this proxy; the manager never holds them directly.
		/// </summary>
		private ProcessDataChangedEventHandler _ProcessDataChanged;

		/// <summary>
		/// Set once the forwarder is attached, so the manager receives it exactly once however many
		/// handlers subscribe.
		/// </summary>
		private bool _IsForwarderAttached;

		public ProcessDataProxy( [ Inject ]Lazy<CommunicationManager> communicationManager )
		{
			this._CommunicationManager = communicationManager;
		}

		public IProcessData ProcessData
		{
			get
			{
				return this._CommunicationManager.Value;
			}
		}

		/// <summary>Forwards process data changed event.</summary>
		private void ProcessData_ProcessDataChanged( Guid dtmSystemTag, Guid protocolId, FdtList<IdReference> changedIOSignalInfos )
		{
			// The field is read once, so a concurrent remove cannot cause a null reference; with
			// no subscribers left the call does nothing.
			this._ProcessDataChanged?.Invoke( dtmSystemTag, protocolId, changedIOSignalInfos );
		}

		public IAsyncResult BeginGetProcessData( Guid protocolId, AsyncCallback callback, object asyncState )
		{
			return this.ProcessData.BeginGetProcessData( protocolId, callback, asyncState );
		}

		public ProcessDataInfo EndGetProcessData( IAsyncResult handle )
		{
			return this.ProcessData.EndGetProcessData( handle );
		}

		public void SetIOSignalInfo( Guid protocolId, string id, string frameApplicationTag, bool isLocked )
		{
			this.ProcessData.SetIOSignalInfo( protocolId, id, frameApplicationTag, isLocked );
		}

		public event ProcessDataChangedEventHandler ProcessDataChanged
		{
			add
			{
				lock ( this._EventLock )
				{
					if ( !this._IsForwarderAttached )
					{
						this.ProcessData.ProcessDataChanged += this.ProcessData_ProcessDataChanged;
						this._IsForwarderAttached = true;
					}

					this._ProcessDataChanged += value;
				}
			}

			remove
			{
				lock ( this._EventLock )
				{
					// Only the local list changes; the forwarder stays attached to the manager.
					this._ProcessDataChanged -= value;
				}
			}
		}
	}
}
