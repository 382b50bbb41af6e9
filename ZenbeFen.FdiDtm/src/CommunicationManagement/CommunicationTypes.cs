/*
 * Declares the signals and states that drive the communication state machine, plus the
 * serializable online/offline state. It also defines the contracts through which a device's
 * connection state and its offline reason are read.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.CommunicationManagement
{
	internal enum CommunicationSignal
	{
		StartCommunication = 0,
		StopCommunication = 1,
		DisableCommunication = 2,
		AbortConnection = 3,
		ConnectTrigger = 4,
		DisconnectTrigger = 5,
		HardwareScan = 6,
		Transaction = 7,
		Connect = 8,
		Disconnect = 9,
		IdentCheckPass = 10
	}

	internal enum CommunicationState
	{
		CommunicationDisabled = 0,
		StopCommunicationRequested = 1,
		CommunicationEnabled = 2,
		ConnectedOffline = 3,
		ConnectedOnline = 4
	}

	/// <summary>
	/// DataContract and EnumMember let ConnectionState cross data contract serialization by member
	/// name.
	/// </summary>
	[DataContract]
	public enum ConnectionState
	{
		[EnumMember] Online = 0,
		[EnumMember] Offline = 1
	}

	/// <summary>
	/// Both getters are annotated NotNull. The settable callback receives an
	/// IDeviceConnectionState.
	/// </summary>
	internal interface IDeviceConnectionMonitor
	{
		IDeviceConnectionState State { [NotNull] get; }
		Action<IDeviceConnectionState> StateChangedAction { [NotNull] get; set; }
	}

	public interface IDeviceConnectionState : IEquatable<IDeviceConnectionState>
	{
		ConnectionState ConnectionState { get; }
		bool IsOnline { get; }
		bool IsOffline { get; }
		OfflineReason OfflineReason { get; }
	}

	public enum OfflineReasonType
	{
		FdtOffline = 0,
		GoingOnline = 1,
		CommunicationErrors = 2,
		DeviceTypeCheckFailed = 3,
		ConnectionAborted = 4
	}
}
