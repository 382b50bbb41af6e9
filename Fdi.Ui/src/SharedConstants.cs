/*
 * Gives each Fdi.DeviceAccess.StatusCode member used here an alias made of StatusCode_ plus the
 * member name without its underscore, for example StatusCode_BadTimeout for Bad_Timeout. The
 * aliases are const, so each use compiles to the enum value itself, and comparing with an alias is
 * the same as comparing with the enum member. The list is sorted by alias name: the Bad family
 * first, then Good, then Uncertain.
 */
namespace Fdi.Ui
{
	/// <summary>
	/// The FDI status codes the view models set and compare, under the names they use.
	/// </summary>
	internal static class SharedConstants
	{
		/// <summary>
		/// Const values are copied into the code that uses them, so if the StatusCode enum's
		/// numbers change, that code picks up the new numbers only when it is rebuilt.
		/// </summary>
		public const Fdi.DeviceAccess.StatusCode StatusCode_Bad = Fdi.DeviceAccess.StatusCode.Bad;
		/// <summary>
		/// Every alias from here through StatusCode_BadWaitingForInitialData joins StatusCode_Bad
		/// with the words of a Bad_ member. Because the class is internal, they are visible only
		/// inside this assembly and the test assembly that is granted its internals.
		/// </summary>
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadAlreadyLocked = Fdi.DeviceAccess.StatusCode.Bad_AlreadyLocked;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadAttributeInvalid = Fdi.DeviceAccess.StatusCode.Bad_AttributeInvalid;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadConfigurationError = Fdi.DeviceAccess.StatusCode.Bad_ConfigurationError;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadDependentValueChanged = Fdi.DeviceAccess.StatusCode.Bad_DependentValueChanged;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadDeviceFailure = Fdi.DeviceAccess.StatusCode.Bad_DeviceFailure;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadDominantValueChanged = Fdi.DeviceAccess.StatusCode.Bad_DominantValueChanged;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadIndexRangeInvalid = Fdi.DeviceAccess.StatusCode.Bad_IndexRangeInvalid;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadInvalidState = Fdi.DeviceAccess.StatusCode.Bad_InvalidState;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadMaxAgeInvalid = Fdi.DeviceAccess.StatusCode.Bad_MaxAgeInvalid;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadNodeInvalid = Fdi.DeviceAccess.StatusCode.Bad_NodeInvalid;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadNotConnected = Fdi.DeviceAccess.StatusCode.Bad_NotConnected;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadNotReadable = Fdi.DeviceAccess.StatusCode.Bad_NotReadable;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadNotSupported = Fdi.DeviceAccess.StatusCode.Bad_NotSupported;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadNotWritable = Fdi.DeviceAccess.StatusCode.Bad_NotWritable;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadNothingToDo = Fdi.DeviceAccess.StatusCode.Bad_NothingToDo;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadOutOfRange = Fdi.DeviceAccess.StatusCode.Bad_OutOfRange;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadOutOfService = Fdi.DeviceAccess.StatusCode.Bad_OutOfService;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadRequestCancelled = Fdi.DeviceAccess.StatusCode.Bad_RequestCancelled;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadSensorFailure = Fdi.DeviceAccess.StatusCode.Bad_SensorFailure;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadSubscriptionIdInvalid = Fdi.DeviceAccess.StatusCode.Bad_SubscriptionIdInvalid;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadTimeout = Fdi.DeviceAccess.StatusCode.Bad_Timeout;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadTooManyOperations = Fdi.DeviceAccess.StatusCode.Bad_TooManyOperations;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadTooManySubscriptions = Fdi.DeviceAccess.StatusCode.Bad_TooManySubscriptions;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadTypeMistatch = Fdi.DeviceAccess.StatusCode.Bad_TypeMismatch;
		/// <summary>
		/// UIP keeps the capitals of the enum member Bad_UIPHandleInvalid.
		/// </summary>
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadUIPHandleInvalid = Fdi.DeviceAccess.StatusCode.Bad_UIPHandleInvalid;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadUnexpectedError = Fdi.DeviceAccess.StatusCode.Bad_UnexpectedError;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadUserAccessDenied = Fdi.DeviceAccess.StatusCode.Bad_UserAccessDenied;
		public const Fdi.DeviceAccess.StatusCode StatusCode_BadWaitingForInitialData = Fdi.DeviceAccess.StatusCode.Bad_WaitingForInitialData;
		/// <summary>
		/// Plain Good. The Good_ variants below are aliases of their own members.
		/// </summary>
		public const Fdi.DeviceAccess.StatusCode StatusCode_Good = Fdi.DeviceAccess.StatusCode.Good;
		public const Fdi.DeviceAccess.StatusCode StatusCode_GoodDependentValueChanged = Fdi.DeviceAccess.StatusCode.Good_DependentValueChanged;
		public const Fdi.DeviceAccess.StatusCode StatusCode_GoodEdited = Fdi.DeviceAccess.StatusCode.Good_Edited;
		public const Fdi.DeviceAccess.StatusCode StatusCode_GoodPostActionFailed = Fdi.DeviceAccess.StatusCode.Good_PostActionFailed;
		/// <summary>
		/// This is the only alias that keeps the enum member's underscore, so search for it by its
		/// full name StatusCode_Good_LocalOverride.
		/// </summary>
		public const Fdi.DeviceAccess.StatusCode StatusCode_Good_LocalOverride = Fdi.DeviceAccess.StatusCode.Good_LocalOverride;
		/// <summary>
		/// Plain Uncertain, followed by the Uncertain_ variants in name order.
		/// </summary>
		public const Fdi.DeviceAccess.StatusCode StatusCode_Uncertain = Fdi.DeviceAccess.StatusCode.Uncertain;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainDependentValueChanged = Fdi.DeviceAccess.StatusCode.Uncertain_DependentValueChanged;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainDominantValueChanged = Fdi.DeviceAccess.StatusCode.Uncertain_DominantValueChanged;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainEngineeringUnitsExceeded = Fdi.DeviceAccess.StatusCode.Uncertain_EngineeringUnitsExceeded;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainInitialValue = Fdi.DeviceAccess.StatusCode.Uncertain_InitialValue;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainLastUsableValue = Fdi.DeviceAccess.StatusCode.Uncertain_LastUsableValue;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainNoCommunicationLastValue = Fdi.DeviceAccess.StatusCode.Uncertain_NoCommunicationLastValue;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainSensorNotAccurate = Fdi.DeviceAccess.StatusCode.Uncertain_SensorNotAccurate;
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainSubnormal = Fdi.DeviceAccess.StatusCode.Uncertain_Subnormal;
		/// <summary>
		/// A new status code needs a line here only if UI code refers to it through this class.
		/// </summary>
		public const Fdi.DeviceAccess.StatusCode StatusCode_UncertainSubstituteValue = Fdi.DeviceAccess.StatusCode.Uncertain_SubstituteValue;
	}
}
