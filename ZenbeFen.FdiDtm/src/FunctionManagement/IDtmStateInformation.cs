/*
 * Defines a read-only view of a DTM instance's state: identity, GUI lock, license, dataset
 * transaction, connection and language. It also declares serializable enums for UI engine window
 * actions and window types.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DatasetManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing;
using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.FunctionManagement
{
	public interface IDtmStateInformation
	{
		DtmInstanceId DtmInstanceId { get; }
		Guid DtmSystemTag { get; }
		bool IsUserLevelObserver { get; }
		int GuiLockLevel { get; }
		bool IsGuiLocked { get; }
		LicenseType LicenseType { get; }
		DatasetTransactionState DatasetTransactionState { get; }
		/// <summary>
		/// Annotated NotNull, so consumers can read the connection state without a null check.
		/// </summary>
		[NotNull] IDeviceConnectionState DeviceConnectionState { get; }
		bool IsEditContextCommitting { get; }
		string DtmLanguage { get; }
	}

	[DataContract]
	public enum UiEngineWindowAction
	{
		[EnumMember] Opened = 0,
		[EnumMember] Closed = 1
	}

	/// <summary>
	/// Although the enum is internal, its data contract attributes still let it be serialized by
	/// member name.
	/// </summary>
	[DataContract]
	internal enum UiEngineWindowType
	{
		[EnumMember] Window = 0,
		[EnumMember] Dialog = 1,
		[EnumMember] Method = 2,
		[EnumMember] Action = 3,
		[EnumMember] UipWindow = 4,
		[EnumMember] UipDialog = 5,
		[EnumMember] UipMessageBox = 6
	}
}
