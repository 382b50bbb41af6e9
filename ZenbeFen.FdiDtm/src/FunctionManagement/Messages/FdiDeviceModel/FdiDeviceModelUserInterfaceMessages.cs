/*
 * Defines serializable signal requests for UIPs, each keyed by a Guid UipId: processing a UIP
 * window with a given type, action and online state, fetching its info with label and help, and
 * loading or saving its user settings. The processing message may also carry an instance id and a
 * parent-instance id, and its three constructors cover none, one or both of these.
 */
namespace ZenbeFen.FdiDtm.FunctionManagement.Messages.FdiDeviceModel
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	internal class UipProcessingRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public UiEngineWindowType WindowType { get; set; }

		[DataMember]
		public UiEngineWindowAction WindowAction { get; set; }

		[DataMember]
		public bool IsOnline { get; set; }

		[DataMember]
		public Guid UipId { get; set; }

		/// <summary>
		/// Nullable so that an absent instance stays distinct from Guid.Empty.
		/// </summary>
		[DataMember]
		public Guid? InstanceId { get; set; }

		[DataMember]
		public Guid? ParentInstanceId { get; set; }

		public UipProcessingRequestMessage( Guid uipId, UiEngineWindowType windowType, UiEngineWindowAction windowAction, bool isOnline )
		{
			this.UipId = uipId;
			this.WindowType = windowType;
			this.WindowAction = windowAction;
			this.IsOnline = isOnline;
			// Set explicitly so every constructor leaves all six properties assigned; only the
			// longest overload takes a parent instance, otherwise it must be set afterwards.
			this.InstanceId = null;
			this.ParentInstanceId = null;
		}

		public UipProcessingRequestMessage( Guid uipId, UiEngineWindowType windowType, UiEngineWindowAction windowAction, bool isOnline, Guid? instanceId )
		{
			this.UipId = uipId;
			this.WindowType = windowType;
			this.WindowAction = windowAction;
			this.IsOnline = isOnline;
			this.InstanceId = instanceId;
			this.ParentInstanceId = null;
		}

		public UipProcessingRequestMessage( Guid uipId, UiEngineWindowType windowType, UiEngineWindowAction windowAction, bool isOnline, Guid? instanceId, Guid? parentInstanceId )
		{
			this.UipId = uipId;
			this.WindowType = windowType;
			this.WindowAction = windowAction;
			this.IsOnline = isOnline;
			this.InstanceId = instanceId;
			this.ParentInstanceId = parentInstanceId;
		}
	}
}

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
	using System;
	using System.Runtime.Serialization;

	using Fdi;

	[DataContract]
	internal class FdiDeviceModelGetUipInfoRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		/// <summary>
		/// The private setters keep these values fixed for callers after construction, while
		/// DataContractSerializer can still fill them when deserializing; IsOnline alone stays
		/// publicly settable.
		/// </summary>
		[DataMember]
		public Guid UipId { get; private set; }

		[DataMember]
		public string Label { get; private set; }

		[DataMember]
		public string Help { get; private set; }

		[DataMember]
		public bool IsOnline { get; set; }

		public FdiDeviceModelGetUipInfoRequestMessage( Guid uipId, string label, string help, bool isOnline )
		{
			this.UipId = uipId;
			this.Label = label;
			this.Help = help;
			this.IsOnline = isOnline;
		}

	}

	[DataContract]
	internal class LoadUipUserSettingsRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public Guid UipId { get; private set; }

		public LoadUipUserSettingsRequestMessage( Guid uipId )
		{
			this.UipId = uipId;
		}
	}

	[DataContract]
	internal class SaveUipUserSettingsRequestMessage : FdiDeviceModelSignalRequestMessage
	{
		[DataMember]
		public Guid UipId { get; private set; }

		/// <summary>
		/// Carries the settings to be saved for the UIP named by UipId; the load message carries
		/// only the UipId.
		/// </summary>
		[DataMember]
		public FdiList<Fdi.Frame.UserSetting> UserSettings { get; private set; }

		public SaveUipUserSettingsRequestMessage( Guid uipId, FdiList<Fdi.Frame.UserSetting> userSettings )
		{
			this.UipId = uipId;
			this.UserSettings = userSettings;
		}
	}

}
