namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An enum of the message box dialog system buttons.
 /// </summary>
 public enum MessageBoxButton
 {
  /// <summary>
  /// The message box displays an OK button.
  /// </summary>
  OK = 0,
  /// <summary>
  /// The message box displays OK and Cancel buttons.
  /// </summary>
  OKCancel = 1,
  /// <summary>
  /// The message box displays Yes, No, and Cancel buttons.
  /// </summary>
  YesNoCancel = 3,
  /// <summary>
  /// The message box displays Yes and No buttons.
  /// </summary>
  YesNo = 4
 }
}
