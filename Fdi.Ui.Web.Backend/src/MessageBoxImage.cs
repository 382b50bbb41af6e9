namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An enum of the message box icon setting
 /// defining the graphical icon to show in the message box.
 /// </summary>
 public enum MessageBoxImage
 {
  /// <summary>
  /// No icon.
  /// </summary>
  None = 0,
  /// <summary>
  /// Hand icon.
  /// </summary>
  Hand = 1,
  /// <summary>
  /// Stop icon.
  /// </summary>
  Stop = 2,
  /// <summary>
  /// Error icon.
  /// </summary>
  Error = 4,
  /// <summary>
  /// Question icon.
  /// </summary>
  Question = 8,
  /// <summary>
  /// Exclamation icon.
  /// </summary>
  Exclamation = 16,
  /// <summary>
  /// Warning icon.
  /// </summary>
  Warning = 32,
  /// <summary>
  /// Asterisk icon.
  /// </summary>
  Asterisk = 64,
  /// <summary>
  /// Information icon.
  /// </summary>
  Information = 128
 }
}
