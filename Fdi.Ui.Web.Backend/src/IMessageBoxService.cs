namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An interface to show a message box ui to the end user..
 /// </summary>
 public interface IMessageBoxService
 {
  /// <summary>
  /// Shows a message box window with the specified text message.
  /// </summary>
  /// <param name="messageBoxText">The message box text.</param>
  /// <returns>The result of the message box window.</returns>
  MessageBoxResult ShowMessageBox(string messageBoxText);
  /// <summary>
  /// Shows a message box window with the specified text message and caption message.
  /// </summary>
  /// <param name="messageBoxText">The message box text.</param>
  /// <param name="caption">The caption.</param>
  /// <returns>The result of the message box window.</returns>
  MessageBoxResult ShowMessageBox(string messageBoxText, string caption);
  /// <summary>
  /// Shows a message box window with the specified text message and caption message
  /// and button options.
  /// </summary>
  /// <param name="messageBoxText">The message box text.</param>
  /// <param name="caption">The caption.</param>
  /// <param name="button">The message box button selection.</param>
  /// <returns>The result of the message box window.</returns>
  MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button);
  /// <summary>
  /// Shows a message box window with the specified text message and caption message
  /// and message box icon and button options.
  /// </summary>
  /// <param name="messageBoxText">The message box text.</param>
  /// <param name="caption">The caption.</param>
  /// <param name="button">The message box button selection.</param>
  /// <param name="icon">The message box icon.</param>
  /// <returns>The result of the message box window.</returns>
  MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
  /// <summary>
  /// Shows a message box window with the specified text message and caption message 
  /// and message box icon and button options.
  /// Also a default result in the message box response may be given.
  /// </summary>
  /// <param name="messageBoxText">The message box text.</param>
  /// <param name="caption">The caption.</param>
  /// <param name="button">The message box button selection.</param>
  /// <param name="icon">The message box icon.</param>
  /// <param name="defaultResult">The default result.</param>
  /// <returns>The result of the message box window.</returns>
  MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);
 }
}
