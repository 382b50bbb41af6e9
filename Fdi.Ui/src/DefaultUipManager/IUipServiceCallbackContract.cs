/*
 * Declares the WCF operations a UIP host offers: creating its window, showing a UIP, activation,
 * trace level, close requests, shutdown, delivering data changes and setting window ownership.
 * Every operation except SetWindowOwner uses the Begin/End async pattern, where WCF treats each
 * pair as a single operation and the End method yields the result or throws the fault. Failures
 * are declared as typed UipServiceErrorCode faults.
 */
using System;
using System.ServiceModel;

using Fdi.Frame;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;

namespace Fdi.Ui.DefaultUipManager
{
	/// <summary>
	/// Interface which represents an interface exposed by
	/// the UIP host.
	/// </summary>
	public interface IUipServiceCallbackContract
	{
		/// <summary>
		/// The asyncCallback runs when the call completes; pass the returned IAsyncResult to
		/// EndCreateUipHostWindow, which is where the IntPtr result or any fault appears.
		/// </summary>
		[OperationContract( AsyncPattern = true )]
		[FaultContract( typeof( UipServiceErrorCode ) )]
		IAsyncResult BeginCreateUipHostWindow( string uipHtmlOrAssemblyPath,
												string title,
												bool isModal,
												string currentCountryName,
												string currentCultureName,
												string fdiRuntimeIdentifier,
												AsyncCallback asyncCallback,
												object asyncState );
		IntPtr EndCreateUipHostWindow( IAsyncResult asyncResult );

		/// <summary>
		/// initialTraceLevel is only the starting level; the separate BeginSetTraceLevel operation
		/// carries later levels.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		[FaultContract(typeof(UipServiceErrorCode))]
		IAsyncResult BeginShowUip(string systemLabel,
			Context context,
			TraceEventTypes initialTraceLevel,
			AsyncCallback asyncCallback,
			object asyncState);

		void EndShowUip(IAsyncResult asyncResult);

		[OperationContract( AsyncPattern = true )]
		[FaultContract( typeof( UipServiceErrorCode ) )]
		IAsyncResult BeginActivate( AsyncCallback asyncCallback,
									object asyncState );
		void EndActivate( IAsyncResult asyncResult );

		[OperationContract( AsyncPattern = true )]
		[FaultContract( typeof( UipServiceErrorCode ) )]
		IAsyncResult BeginSetTraceLevel( TraceEventTypes traceLevel,
										 AsyncCallback asyncCallback,
										 object asyncState );

		void EndSetTraceLevel( IAsyncResult asyncResult );

		[OperationContract( AsyncPattern = true )]
		[FaultContract( typeof( UipServiceErrorCode ) )]
		IAsyncResult BeginRequestClose( AsyncCallback asyncCallback,
										object asyncState );

		/// <summary>
		/// Besides completion, this End call yields the host's bool answer to the close request.
		/// </summary>
		bool EndRequestClose( IAsyncResult asyncResult );

		[OperationContract( AsyncPattern = true )]
		[FaultContract( typeof( UipServiceErrorCode ) )]
		IAsyncResult BeginShutdown( AsyncCallback asyncCallback,
									object asyncState );

		void EndShutdown( IAsyncResult asyncResult );

		/// <summary>
		/// The known-type list lets the data contract serializer accept each listed concrete value,
		/// range, id and error type inside the notification payload; a concrete type missing from
		/// it fails to serialize or deserialize at runtime.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		[FaultContract(typeof(UipServiceErrorCode))]
		[ServiceKnownType( typeof( BooleanValue ) )]
		[ServiceKnownType( typeof( ShortValue ) )]
		[ServiceKnownType( typeof( IntValue ) )]
		[ServiceKnownType( typeof( FloatValue ) )]
		[ServiceKnownType( typeof( DoubleValue ) )]
		[ServiceKnownType( typeof( ByteValue ) )]
		[ServiceKnownType( typeof( SByteValue ) )]
		[ServiceKnownType( typeof( UShortValue ) )]
		[ServiceKnownType( typeof( UIntValue ) )]
		[ServiceKnownType( typeof( LongValue ) )]
		[ServiceKnownType( typeof( ULongValue ) )]
		[ServiceKnownType( typeof( StringValue ) )]
		[ServiceKnownType( typeof( LocalizedText ) )]
		[ServiceKnownType( typeof( DateTimeValue ) )]
		[ServiceKnownType( typeof( TimeSpanValue ) )]
		[ServiceKnownType( typeof( EUInfoValue ) )]
		[ServiceKnownType( typeof( EnumValue ) )]
		[ServiceKnownType( typeof( NullValue ) )]
		[ServiceKnownType( typeof( RangeValue<byte> ) )]
		[ServiceKnownType( typeof( RangeValue<double> ) )]
		[ServiceKnownType( typeof( RangeValue<int> ) )]
		[ServiceKnownType( typeof( RangeValue<uint> ) )]
		[ServiceKnownType( typeof( RangeValue<float> ) )]
		[ServiceKnownType( typeof( RangeValue<long> ) )]
		[ServiceKnownType( typeof( RangeValue<ulong> ) )]
		[ServiceKnownType( typeof( RangeValue<string> ) )]
		[ServiceKnownType( typeof( RangeValue<byte[]> ) )]
		[ServiceKnownType( typeof( RangeValue<EnumEntry> ) )]
		[ServiceKnownType( typeof( RangeValue<EUInfo> ) )]
		[ServiceKnownType( typeof( RangeValue<TimeSpan> ) )]
		[ServiceKnownType( typeof( RangeValue<bool> ) )]
		[ServiceKnownType( typeof( RangeValue<DateTime> ) )]
		[ServiceKnownType( typeof( BinaryValue ) )]
		[ServiceKnownType( typeof( ArrayValue<DataValue> ) )]
		[ServiceKnownType( typeof( SubscriptionId ) )]
		[ServiceKnownType( typeof( NodeSpecifier ) )]
		[ServiceKnownType( typeof( ChangeNotificationData ) )]
		[ServiceKnownType( typeof( MonitoredItemId ) )]
		[ServiceKnownType( typeof( InnerErrorInfo ) )]
		[ServiceKnownType( typeof( Guid ) )]
		[ServiceKnownType( typeof( InvokeId ) )]
		IAsyncResult BeginDataChangeNotification(
			SubscriptionId subscriptionId,
			FdiList<ChangeNotificationData> changeNotificationData,
			AsyncCallback asyncCallback,
			object asyncState);

		/// <summary>
		/// Completion carries no value; returning without a fault means the host accepted the
		/// notification.
		/// </summary>
		void EndDataChangeNotification(IAsyncResult asyncResult);

		/// <summary>
		/// One-way: the caller does not wait for the host to handle the call, and faults raised by
		/// the host are not returned to it.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void SetWindowOwner( IntPtr childWindowHandle, IntPtr ownerWindowHandle );
	}
}
