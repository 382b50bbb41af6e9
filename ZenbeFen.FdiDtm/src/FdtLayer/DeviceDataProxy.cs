/*
 * Exposes IDeviceData by forwarding each method, property and event to the DeviceData of a lazily
 * resolved DatasetManager. The DeviceData property is read again on every call rather than stored,
 * so calls go to whatever object the manager returns at that moment. The data-info, read and write
 * operations follow a Begin/Cancel/End pattern: the IAsyncResult from a Begin call is the handle
 * later passed to the matching Cancel or End.
 */
namespace ZenbeFen.FdiDtm.FdtLayer
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using ZenbeFen.Infrastructure.LightInject;

	using Fdt;
	using Fdt.Dtm.DataAccess;

	/// <summary>
	/// Device data proxy delegates all implementation to the <see cref="IDeviceData"/> proxy.
	/// </summary>
	[SuppressMessage( "StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "MEF injection constructor" )]
	internal sealed class DeviceDataProxy : IDeviceData
	{
		private readonly Lazy<DatasetManager> _DatasetManager;

		public DeviceDataProxy( [ Inject ]Lazy<DatasetManager> datasetManager )
		{
			this._DatasetManager = datasetManager;
		}

		/// <summary>
		/// Resolves the manager on first access, then returns its current DeviceData without
		/// keeping it in a field.
		/// </summary>
		public IDeviceData DeviceData
		{
			get
			{
				return this._DatasetManager.Value.DeviceData;
			}
		}

		public IAsyncResult BeginGetDataInfo( ProgressCallback progress, AsyncCallback callback, object asyncState )
		{
			// The cast to IData selects the IData member for the call; the arguments and the
			// returned handle pass through unchanged.
			return ( ( IData )this.DeviceData ).BeginGetDataInfo( progress, callback, asyncState );
		}

		public void CancelGetDataInfo( IAsyncResult asyncResult )
		{
			( ( IData )this.DeviceData ).CancelGetDataInfo( asyncResult );
		}

		public DataInfo EndGetDataInfo( IAsyncResult asyncResult )
		{
			return ( ( IData )this.DeviceData ).EndGetDataInfo( asyncResult );
		}

		public IAsyncResult BeginRead( FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState )
		{
			return ( ( IData )this.DeviceData ).BeginRead( readRequests, progress, callback, asyncState );
		}

		public void CancelRead( IAsyncResult asyncResult )
		{
			( ( IData )this.DeviceData ).CancelRead( asyncResult );
		}

		public FdtList<ResponseInfo> EndRead( IAsyncResult asyncResult )
		{
			return ( ( IData )this.DeviceData ).EndRead( asyncResult );
		}

		public IAsyncResult BeginWrite( FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, Object asyncState )
		{
			return ( ( IData )this.DeviceData ).BeginWrite( writeRequests, progress, callback, asyncState );
		}

		public void CancelWrite( IAsyncResult asyncResult )
		{
			( ( IData )this.DeviceData ).CancelWrite( asyncResult );
		}

		public FdtList<ResponseInfo> EndWrite( IAsyncResult asyncResult )
		{
			return ( ( IData )this.DeviceData ).EndWrite( asyncResult );
		}

		public event DataInfoChangedEventHandler DataInfoChanged
		{
			// Add and remove each look up DeviceData anew, so a handler is removed from the same
			// object it was added to only while the manager keeps returning that instance.
			add
			{
				( ( IData )this.DeviceData ).DataInfoChanged += value;
			}

			remove
			{
				( ( IData )this.DeviceData ).DataInfoChanged -= value;
			}
		}

		public ModificationInDevice ModifiedInDevice
		{
			get
			{
				return this.DeviceData.ModifiedInDevice;
			}
		}

		public event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged
		{
			add
			{
				this.DeviceData.ModifiedInDeviceChanged += value;
			}

			remove
			{
				this.DeviceData.ModifiedInDeviceChanged -= value;
			}
		}
	}
}
