namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An enum of the message box dialog button selection.
 /// </summary>
 public enum MessageBoxResult
 {
  /// <summary>
  /// Nothing is seleted.
  /// </summary>
  None = 0,
  /// <summary>
  /// The OK button is selected.
  /// </summary>
  OK = 1,
  /// <summary>
  /// The Cancel button is selected.
  /// </summary>
  Cancel = 2,
  /// <summary>
  /// The Yes button is selected.
  /// </summary>
  Yes = 6,
  /// <summary>
  /// The No button is selected.
  /// </summary>
  No = 7
 }
}
