/*
 * Lists the status codes that device access results such as ReadResult carry, as a uint enum. Each
 * named member fixes one 32-bit value, and the later members reuse those values under other names.
 * Every Good member has a top byte of 0x00, every Uncertain one 0x40 and every Bad one 0x80, and
 * the low 16 bits are always zero. So the severity shows in the top two bits: for example,
 * 0x803B0000 & 0xC0000000 gives 0x80000000, the value of Bad.
 */
using System;
using System.Runtime.Serialization;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// The status codes of device access operations.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum StatusCode : uint
    {
        /// <summary>
        /// Zero, so a default(StatusCode) value, or a StatusCode field that was never assigned,
        /// reads as Good.
        /// </summary>
        [EnumMember]
        Good = 0x00000000,

        [EnumMember]
        Uncertain = 0x40000000,

        /// <summary>
        /// Needs the uint base, because 0x80000000 is above int.MaxValue. With the default int
        /// base, this member and every Bad code would fail to compile.
        /// </summary>
        [EnumMember]
        Bad = 0x80000000,

        [EnumMember]
        Good_LocalOverride = 0x00960000,

        [EnumMember]
        Good_Edited = 0x00DC0000,

        [EnumMember]
        Good_PostActionFailed = 0x00DD0000,

        [EnumMember]
        Good_DependentValueChanged = 0x00E00000,

        [EnumMember]
        Bad_AlreadyLocked = 0x80290000,

        [EnumMember]
        Bad_AttributeInvalid = 0x80350000,

        [EnumMember]
        Bad_ConfigurationError = 0x80890000,

        [EnumMember]
        Bad_DeviceFailure = 0x808B0000,

        [EnumMember]
        Bad_IndexRangeInvalid = 0x80360000,

        [EnumMember]
        Bad_InvalidState = 0x80AF0000,

        [EnumMember]
        Bad_MaxAgeInvalid = 0x80700000,

        [EnumMember]
        Bad_NodeInvalid = 0x80330000,

        [EnumMember]
        Bad_NotConnected = 0x808A0000,

        [EnumMember]
        Bad_NothingToDo = 0x800F0000,

        [EnumMember]
        Bad_NotReadable = 0x803A0000,

        [EnumMember]
        Bad_NotSupported = 0x803D0000,

        [EnumMember]
        Bad_NotWritable = 0x803B0000,

        [EnumMember]
        Bad_OutOfRange = 0x803C0000,

        [EnumMember]
        Bad_OutOfService = 0x808D0000,

        [EnumMember]
        Bad_SensorFailure = 0x808C0000,

        [EnumMember]
        Bad_SubscriptionIdInvalid = 0x80280000,

        [EnumMember]
        Bad_Timeout = 0x80850000,

        [EnumMember]
        Bad_TooManyOperations = 0x80100000,

        [EnumMember]
        Bad_TooManySubscriptions = 0x80770000,

        [EnumMember]
        Bad_TypeMismatch = 0x80740000,

        [EnumMember]
        Bad_UIPHandleInvalid = 0x806C0000,

        /// <summary>
        /// Also reachable as BadUnexpectedError and E_FAIL below, so all three names compare equal.
        /// </summary>
        [EnumMember]
        Bad_UnexpectedError = 0x80010000,

        [EnumMember]
        Bad_UserAccessDenied = 0x801F0000,

        [EnumMember]
        Bad_WaitingForInitialData = 0x80320000,

        [EnumMember]
        Bad_RequestCancelled = 0x805A0000,

        [EnumMember]
        Uncertain_NoCommunicationLastValue = 0x408F0000,

        [EnumMember]
        Uncertain_LastUsableValue = 0x40900000,

        [EnumMember]
        Uncertain_SubstituteValue = 0x40910000,

        [EnumMember]
        Uncertain_InitialValue = 0x40920000,

        [EnumMember]
        Uncertain_SensorNotAccurate = 0x40930000,

        [EnumMember]
        Uncertain_EngineeringUnitsExceeded = 0x40940000,

        [EnumMember]
        Uncertain_Subnormal = 0x40950000,

        [EnumMember]
        Uncertain_DominantValueChanged = 0x40DE0000,

        [EnumMember]
        Bad_DominantValueChanged = 0x80E10000,

        [EnumMember]
        Uncertain_DependentValueChanged = 0x40E20000,

        [EnumMember]
        Bad_DependentValueChanged = 0x80E30000,

        // Names the web backend (Fdi.Ui.Web.Backend) uses for the codes above. They carry no
        // [EnumMember], so data contracts keep the names above.
        Ok = Good,
        /// <summary>
        /// An alias has the same value as its target, so BadFailure == Bad is true, and a switch
        /// cannot list both as case labels. ToString on such a value may return either name.
        /// </summary>
        BadFailure = Bad,
        BadUnexpectedError = Bad_UnexpectedError,
        BadUserAccessDenied = Bad_UserAccessDenied,
        BadTooManyOperations = Bad_TooManyOperations,
        BadInvalidState = Bad_InvalidState,
        BadOutOfRange = Bad_OutOfRange,
        BadNodeIdInvalid = Bad_NodeInvalid,
        BadSubscriptionIdInvalid = Bad_SubscriptionIdInvalid,
        BadMaxAgeInvalid = Bad_MaxAgeInvalid,
        BadNothingToDo = Bad_NothingToDo,
        BadNotSupported = Bad_NotSupported,
        /// <summary>
        /// Only the wording differs from its target; the value is still 0x805A0000, the value of
        /// Bad_RequestCancelled.
        /// </summary>
        BadRequestCancelledByRequest = Bad_RequestCancelled,
        BadOutOfService = Bad_OutOfService,
        BadRequestTimeout = Bad_Timeout,
        BadTooManySubscriptions = Bad_TooManySubscriptions,
        BadTypeMismatch = Bad_TypeMismatch,

        /// <summary>
        /// A request argument is invalid.
        /// </summary>
        [EnumMember]
        BadInvalidArgument = 0x80AB0000,

        // The web backend's general failure and bad-request codes.
        E_FAIL = Bad_UnexpectedError,
        /// <summary>
        /// Resolves through BadInvalidArgument to 0x80AB0000. Unlike the other aliases, its target
        /// is a code added after the first list, not one of the original members.
        /// </summary>
        E_BAD_PARAMETER = BadInvalidArgument,
    }
}
