namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  using Fdi.DeviceModelServices.Managed;
  using Fdi.DeviceModelServices.Managed.Errors;

  /// <summary>
  /// The engine error with which a built-in dialog fails when the UI aborted it; it keeps the UI engine's
  /// error code of the BuiltInDialogAbortedError the UI sent.
  /// </summary>
  internal sealed class BuiltinDialogAbortedError : Error
  {
    public BuiltinDialogAbortedError(string message, BuiltInDialogAbortedError.UiEngineErrorCode uiEngineCode)
      : base(message, StatusCode.FdiUserCancel)
    {
      UiEngineCode = uiEngineCode;
    }

    public BuiltInDialogAbortedError.UiEngineErrorCode UiEngineCode { get; }
  }
}
