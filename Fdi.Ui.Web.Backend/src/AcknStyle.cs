namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An enum of the message box acknowledge style settings.
 /// </summary>
 public enum AcknStyle
 {
  /// <summary>
  /// Acknowledge information.
  /// </summary>
  AcknStyleInfo = 0x00000000,
  /// <summary>
  /// Acknowledge warning.
  /// </summary>
  AcknStyleWarning = 0x00000001,
  /// <summary>
  /// Acknowledge error.
  /// </summary>
  AcknStyleError = 0x00000002
 }
}
