/*
 * Describes why a built-in dialog was aborted, as a serializable pair of a message and a UI engine
 * error code. The nested enum lists the codes that can travel with that message.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  public class BuiltInDialogAbortedError
  {
    /// <summary>
    /// Each member is marked with EnumMember, so the data contract serializer writes the member
    /// name rather than its number. Renaming a member changes the wire value. Reordering members
    /// changes the underlying integers seen by any code that casts them.
    /// </summary>
    [DataContract]
    public enum UiEngineErrorCode
    {
      /// <summary>
      /// As the first member, DefaultError has the value 0. It is therefore the value a field of
      /// this enum type holds when it is never assigned, including after a deserializer creates the
      /// object without running the constructor.
      /// </summary>
      [EnumMember] DefaultError,
      [EnumMember] UidRendererDoomed,
      [EnumMember] InvalidPluginIdentifier,
      [EnumMember] GetUipStartupInfoFailed,
      [EnumMember] FailedToLoadUipAssembly,
      [EnumMember] UipObjectNotFoundInAssembly,
      [EnumMember] FailedToCreateUipObject,
      [EnumMember] FailedToInitializeUipObject,
      [EnumMember] FailedToShowUip,
      [EnumMember] UnhandledExceptionWhileClosingModalUip,
      [EnumMember] CannotOpenUipBeforePreviousInstanceIsClosed,
      [EnumMember] CannotOpenModalUipIfSameUipIsAlreadyOpen,
      [EnumMember] FailedToSubscribeForLayouts,
      [EnumMember] InvalidSubscribeResults,
      [EnumMember] FailedUnsubscribeForLayouts,
      [EnumMember] InvalidUnubscribeResults,
      [EnumMember] InvalidNodePath,
      [EnumMember] FailedToSubscribeForParameters,
      [EnumMember] FailedToUnsubscribeForParameters,
      [EnumMember] FailedToWriteValuesToServer,
      [EnumMember] FailedToCancelWrite,
      [EnumMember] InvalidWriteResults,
      [EnumMember] InvalidSubscriptionIdReceived,
      [EnumMember] FailedToCreateSubscriptionChannel,
      [EnumMember] InvalidLayoutInformation,
      [EnumMember] ActionExecutionFailed,
      [EnumMember] ActionCancellationRequested,
      [EnumMember] PendingActionWindowAlreadyClosed,
      [EnumMember] PendingActionWindowInInvalidState,
      [EnumMember] InvalidActionRequest,
      [EnumMember] PreEditActionFailed,
      [EnumMember] PostEditActionFailed,
      [EnumMember] FailedToWriteParameterToEditContext,
      [EnumMember] FailedToDeleteSubscriptionChannel,
      [EnumMember] ActionExecutionFailedDueToInnerActionFailure,
      [EnumMember] AbortingPendingAction,
      [EnumMember] FailedToCloseUip,
      [EnumMember] UipRefusesToClose,
      [EnumMember] RefuseToAbortActionExecution,
      [EnumMember] FailedToCreateRootMenuView,
      [EnumMember] FailedToHostUipService,
      [EnumMember] FailedToLaunchUipHostProcess,
      [EnumMember] UipHostProcessStartupTimeout,
      [EnumMember] UipInUnexpectedStateException,
      [EnumMember] UipDoomed,
      [EnumMember] UipOpeningAborted,
      [EnumMember] UipServiceCallbackOperationInvocationNotAllowed,
      [EnumMember] UipHostProcessCrashed,
      [EnumMember] UnknownUipServiceError
    }

    /// <summary>
    /// Free text describing the abort. It is stored exactly as passed, with no null or empty check.
    /// </summary>
    [DataMember( IsRequired = true )]
    public String Message { get; private set; }

    /// <summary>
    /// Machine-readable category that goes with Message. Because it is IsRequired, the serializer
    /// expects it to be present in incoming data.
    /// </summary>
    [DataMember( IsRequired = true )]
    public UiEngineErrorCode UiEngineCode { get; private set; }

    /// <summary>
    /// Both values are stored unchanged. The object cannot be modified afterwards except through
    /// the private setters used during deserialization.
    /// </summary>
    public BuiltInDialogAbortedError( String message, UiEngineErrorCode uiEngineCode )
    {
      Message = message;
      UiEngineCode = uiEngineCode;
    }
  }
}
