namespace Fdi.Ui.DefaultUipManager.UipHost
{
    using System;
    using System.ServiceModel;
    using Fdi.Frame;
    using Fdi.Ui.Web.Backend;
    using Action = System.Action;

    /// <summary>
    /// The message box services
    /// </summary>
    public class MessageBoxService : IMessageBoxService
    {
        /// <summary>
        /// The UIP service contract
        /// </summary>
        private readonly IUipServiceContract _uipServiceContract;

        /// <summary>
        /// The UIP host window lazy property to avoid circular dependency.
        /// </summary>
        private readonly Lazy<IUipHostWindow> _uipHostWindow;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxService"/> class.
        /// </summary>
        /// <param name="uipServiceContract">The UIP service contract.</param>
        /// <param name="uipHostWindow">The lazily created UIP host window.</param>
        public MessageBoxService(IUipServiceContract uipServiceContract, Lazy<IUipHostWindow> uipHostWindow)
        {
            // No null checks are made here. The host window is created only when its Value is
            // first read, which breaks the circular dependency named on the field.
            this._uipServiceContract = uipServiceContract;
            this._uipHostWindow = uipHostWindow;
        }

        /// <summary>
        /// Method for Message Box
        /// </summary>
        /// <param name="messageBoxText">Message Box Text.</param>
        /// <param name="caption">Caption.</param>
        /// <param name="button">Button.</param>
        /// <param name="icon">Icon.</param>
        /// <param name="defaultResult">Default Result.</param>
        /// <returns>Return message box result.</returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // None is returned when showing the box fails or the callback never sets a result.
            MessageBoxResult msgBoxResult = MessageBoxResult.None;

            try
            {
                // Building and showing the box runs through the host window's InvokeAction, so it
                // runs on that window's dispatcher.
                this._uipHostWindow.Value.InvokeAction(() =>
                {
                    try
                    {
                        // A nested dispatcher frame keeps the window's message loop running while
                        // this method waits for the callback-based dialog, so a result can be
                        // returned synchronously.
                        var dispatcherFrame = new System.Windows.Threading.DispatcherFrame();
                        var messageBox = this._uipHostWindow.Value.CreateMessageBox(
                            messageBoxText,
                            caption,
                            this.getMessageBoxButton(button),
                            this.getMessageBoxImage(icon),
                            this.getMessageBoxDefaultResult(defaultResult));
                        
                        // The main application is told the window handle before the dialog is
                        // shown.
                        this._uipServiceContract.MessageBoxOpened(messageBox.Handle);

                        // Start message box in modal dialog manner
                        messageBox.ShowDialog(
                            (result) =>
                            {
                                // The WPF result is mapped to the backend result by name, ignoring
                                // case.
                                msgBoxResult = (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), result.ToString(), true);

                                // The closed notification is sent before the frame is released, so
                                // it happens before this method returns.
                                this._uipServiceContract.MessageBoxClosed(messageBox.Handle);

                                // Need to exit dispatcher frame
                                dispatcherFrame.Continue = false;
                            });

                        // PushFrame returns only after the callback sets Continue to false. This
                        // guarantees msgBoxResult is assigned before it is read below.
                        System.Windows.Threading.Dispatcher.PushFrame(dispatcherFrame);
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
            catch (Exception ex)
            {
            }

            return msgBoxResult;
        }

        /// <summary>
        /// This method convert MessageBoxButton defined in FdiStandard to WPF format
        /// The conversion is done here because IUip proy classes are internal.
        /// </summary>
        /// <param name="messageBoxButton">Message box button type <see cref="MessageBoxButton"/></param>
        /// <returns>WPF MessageBoxButton</returns>
        private System.Windows.MessageBoxButton getMessageBoxButton(MessageBoxButton messageBoxButton)
        {
            // Backend buttons are mapped to WPF buttons. Any value not listed falls back to
            // YesNoCancel.
            switch (messageBoxButton)
            {
                case MessageBoxButton.OK:
                    return System.Windows.MessageBoxButton.OK;

                case MessageBoxButton.OKCancel:
                    return System.Windows.MessageBoxButton.OKCancel;

                case MessageBoxButton.YesNo:
                    return System.Windows.MessageBoxButton.YesNo;

                case MessageBoxButton.YesNoCancel:
                    return System.Windows.MessageBoxButton.YesNoCancel;

                default:
                    return System.Windows.MessageBoxButton.YesNoCancel;
            }
        }

        /// <summary>
        /// This method convert 'MessageBoxImage' type defined in 'FdiStandard' to WPF format
        /// The conversion is done here because 'IUIP' proy classes are internal.
        /// </summary>
        /// <param name="messageBoxImage">MessageBoxImage type defined in FdiStandard</param>
        /// <returns>WPF MessageBoxImage</returns>
        private System.Windows.MessageBoxImage getMessageBoxImage(MessageBoxImage messageBoxImage)
        {
            // Several backend icons share WPF icons. Error and Warning give Hand, Information
            // gives Asterisk, Stop gives Exclamation, and unknown values give None.
            switch (messageBoxImage)
            {
                case MessageBoxImage.None:
                    return System.Windows.MessageBoxImage.None;

                case MessageBoxImage.Hand:
                    return System.Windows.MessageBoxImage.Hand;

                case MessageBoxImage.Question:
                    return System.Windows.MessageBoxImage.Question;

                case MessageBoxImage.Exclamation:
                    return System.Windows.MessageBoxImage.Exclamation;

                case MessageBoxImage.Asterisk:
                    return System.Windows.MessageBoxImage.Asterisk;

                case MessageBoxImage.Error:
                    return System.Windows.MessageBoxImage.Hand;

                case MessageBoxImage.Information:
                    return System.Windows.MessageBoxImage.Asterisk;

                case MessageBoxImage.Warning:
                    return System.Windows.MessageBoxImage.Hand;

                case MessageBoxImage.Stop:
                    return System.Windows.MessageBoxImage.Exclamation;

                default:
                    return System.Windows.MessageBoxImage.None;
            }
        }

        /// <summary>
        /// This method convert 'MessageBoxResult' type defined in 'FdiStandard' to WPF format
        /// The conversion is done here because 'IUIP' proy classes are internal.
        /// </summary>
        /// <param name="messageBoxDefaultResult">MessageBoxImage type defined in FdiStandard</param>
        /// <returns>WPF MessageBoxResult</returns>
        private System.Windows.MessageBoxResult getMessageBoxDefaultResult(MessageBoxResult messageBoxDefaultResult)
        {
            // Unlisted default results map to None, so no button is preselected.
            switch (messageBoxDefaultResult)
            {
                case MessageBoxResult.Cancel:
                    return System.Windows.MessageBoxResult.Cancel;

                case MessageBoxResult.No:
                    return System.Windows.MessageBoxResult.No;

                case MessageBoxResult.OK:
                    return System.Windows.MessageBoxResult.OK;

                case MessageBoxResult.Yes:
                    return System.Windows.MessageBoxResult.Yes;

                case MessageBoxResult.None:
                    return System.Windows.MessageBoxResult.None;

                default:
                    return System.Windows.MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Method for Message Box
        /// </summary>
        /// <param name="messageBoxText">Message Box Text.</param>
        /// <param name="caption">Caption.</param>
        /// <param name="button">Button.</param>
        /// <param name="icon">Icon.</param>
        /// <returns>Return Message box result.</returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The default result is None when none is given.
            return this.ShowMessageBox(messageBoxText, caption, button, icon, MessageBoxResult.None);
        }

        /// <summary>
        /// Method for Message Box
        /// </summary>
        /// <param name="messageBoxText">Message Box Text.</param>
        /// <param name="caption">Caption.</param>
        /// <param name="button">Button.</param>
        /// <returns>Return message box result.</returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            // There is no icon and no default result.
            return this.ShowMessageBox(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        /// Method for Message Box
        /// </summary>
        /// <param name="messageBoxText">Message Box Text.</param>
        /// <param name="caption">Caption.</param>
        /// <returns>Return message box result.</returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption)
        {
            // There is a single OK button, no icon and no default result.
            return this.ShowMessageBox(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        /// Method for Message Box
        /// </summary>
        /// <param name="messageBoxText">Message Box Text.</param>
        /// <returns>Returns message box result.</returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            // The caption is empty and there is a single OK button.
            return this.ShowMessageBox(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        /// Message box is opened method.
        /// </summary>
        /// <param name="messageBoxWindowHandle">The message box window handle.</param>
        private void MessageBoxOpened(IntPtr messageBoxWindowHandle)
        {
            try
            {
                this._uipServiceContract.MessageBoxOpened(messageBoxWindowHandle);
            }
            catch (Exception ex)
            {
                this._uipServiceContract.TraceEvent(TraceEventTypes.Error, string.Empty, "Error occured while displaying message box. Exception: " + ex.Message);
            }
        }
    }
}
