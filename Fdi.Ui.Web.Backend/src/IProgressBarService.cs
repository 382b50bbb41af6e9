using Fdi.Frame.Ui;
using System;

namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// A progress bar service interface.
 /// </summary>
 /// <seealso cref="Fdi.Frame.Ui.IProgressUi" />
 /// <seealso cref="System.IDisposable" />
 public interface IProgressBarService : IProgressUi, IDisposable
 {
  /// <summary>
  /// Shows a progress bar.
  /// </summary>
  /// <param name="message">The message.</param>
  /// <param name="cancelCallback">The cancel callback.</param>
  void ShowProgress(string message, CancelEventHandler cancelCallback);
 }
}
