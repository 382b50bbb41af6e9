namespace Fdi.Ui.DefaultUipManager.UipHost
{
    using System;
    using System.ServiceModel;
    using System.Windows;
    using Fdi;
    using Fdi.Frame;
    using Fdi.Frame.AuditTrail;
    using Fdi.Frame.DefaultApplication;
    using Fdi.Frame.ImportExport;
    using Fdi.Frame.Ui;
    using Fdi.Ui.Common.Utilities;
    using Fdi.Ui.Web.Backend;
    using MessageBoxButton = System.Windows.MessageBoxButton;
    using MessageBoxImage = System.Windows.MessageBoxImage;
    using MessageBoxResult = System.Windows.MessageBoxResult;

    /// <summary>
    /// Frame Bridge
    /// </summary>
    public class FrameBridge : IFrame, IFrame2, IAuditTrail, IFrameUi, ITrace, IUserSettings, IFileImport, IFileExport, IOpenDefaultApplication
    {
        /// <summary>
        /// The _message box service
        /// </summary>
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// The _UIP Trace
        /// </summary>
        private readonly ITrace _uipTrace;

        /// <summary>
        /// The _UIP service proxy
        /// </summary>
        private readonly IUipServiceContract _uipServiceProxy;

        /// <summary>
        /// The _UIP host window
        /// </summary>
        private readonly IUipHostWindow _uipHostWindow;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameBridge"/> class.
        /// </summary>
        /// <param name="messageBoxService">The message box service.</param>
        /// <param name="uiopHostWindow">The uiop host window.</param>
        /// <param name="uipServiceProxy">The UIP service proxy.</param>
        /// <param name="uipTrace">Trace of UIP</param>
        public FrameBridge(IMessageBoxService messageBoxService, IUipHostWindow uiopHostWindow, IUipServiceContract uipServiceProxy, ITrace uipTrace)
        {
            // Each dependency is checked when the bridge is built, so a missing one fails here and
            // not on the first call that forwards to it.
            if (messageBoxService == null)
            {
                throw new ArgumentNullException("messageBoxService");
            }

            if (uiopHostWindow == null)
            {
                throw new ArgumentNullException("uiopHostWindow");
            }

            if (uipServiceProxy == null)
            {
                throw new ArgumentNullException("uipServiceProxy");
            }

            if (uipTrace == null)
            {
                throw new ArgumentNullException("uipTrace");
            }

            this._messageBoxService = messageBoxService;
            this._uipServiceProxy = uipServiceProxy;
            this._uipHostWindow = uiopHostWindow;
            this._uipTrace = uipTrace;

            var assemblyVersion = typeof(IFrame).Assembly.GetName().Version;
            this.Version = new Version(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build);
        }

        /// <summary>
        /// Gets the audit trail.
        /// </summary>
        /// <value>
        /// The audit trail.
        /// </value>
        public IAuditTrail AuditTrail
        {
            get
            {
                // Every facet property returns this same instance, so the frame, its UI, trace,
                // settings, audit trail, import, export and open-default-application calls share
                // one set of dependencies.
                return this;
            }
        }

        /// <summary>
        /// Gets the frame UI.
        /// </summary>
        /// <value>
        /// The frame UI.
        /// </value>
        public IFrameUi FrameUi
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the trace.
        /// </summary>
        /// <value>
        /// The trace.
        /// </value>
        public ITrace Trace
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <value>
        /// The user settings.
        /// </value>
        public IUserSettings UserSettings
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public Version Version { get; private set; }

        /// <summary>
        /// Gets the hosting properties method implements interface method of IFrame.
        /// </summary>
        /// <returns>Return host properties.</returns>
        public FdiList<HostProperty> GetHostingProperties()
        {
            return this._uipServiceProxy.GetHostingProperties();
        }

        /// <summary>
        /// Gets the file import.
        /// </summary>
        /// <value>
        /// The file import.
        /// </value>
        public IFileImport FileImport
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the file export.
        /// </summary>
        /// <value>
        /// The file export.
        /// </value>
        public IFileExport FileExport
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Gets the open default application.
        /// </summary>
        /// <value>
        /// The open default application.
        /// </value>
        public IOpenDefaultApplication OpenDefaultApplication
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Notify method implements interface method of IFrame
        /// </summary>
        /// <param name="auditTrailNotifications">The audit trail notifications.</param>
        /// <param name="description">The description.</param>
        /// <param name="isOnlineNotification">if set to <c>true</c> [is online notification].</param>
        public void Notify(FdiList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            this._uipServiceProxy.Notify(auditTrailNotifications, description, isOnlineNotification);
        }

        /// <summary>
        /// Begins the open DTM UI method implements interface method of IFrame.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="label">The label.</param>
        /// <param name="help">The help.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the async.</param>
        /// <returns>Return asynchronous result.</returns>
        public IAsyncResult BeginOpenDtmUi(Guid functionId, string label, string help, AsyncCallback callback, object asyncState)
        {
            // Create Async operation.
            var asnycOpenDtmUiOperation = new ManualAsyncResult<InvokeId>(callback, asyncState);
            // Modal host windows open the screen through the modal service call, which yields no
            // InvokeId, so the caller gets a null id in that case.
            if (this._uipHostWindow.IsModal)
            {
                this.OpenDtmUiModal(functionId, label, help, asnycOpenDtmUiOperation);
            }
            else
            {
                this.OpenDtmUi(functionId, label, help, asnycOpenDtmUiOperation);
            }

            // The operation is returned at once. It is completed later by the proxy callback, or
            // already failed if the Begin call threw.
            return asnycOpenDtmUiOperation;
        }

        /// <summary>
        /// begin open DTM UI.
        /// </summary>
        /// <param name="functionId">Id of function.</param>
        /// <param name="label">label of function.</param>
        /// <param name="help">help of function.</param>
        /// <param name="asnycOpenDtmUiOperation">Object of Asychronous operation</param>
        private void OpenDtmUi(Guid functionId, string label, string help, ManualAsyncResult<InvokeId> asnycOpenDtmUiOperation)
        {
            try
            {
                // The proxy's own End call must run inside this callback to fetch the InvokeId.
                // The proxy's async result never reaches the caller, who holds only the manual
                // operation.
                this._uipServiceProxy.BeginOpenDtmUi(functionId, label, help, ar =>
                {
                    try
                    {
                        InvokeId invokeId = this._uipServiceProxy.EndOpenDtmUi(ar);
                        asnycOpenDtmUiOperation.ReportCompletion(invokeId);
                    }
                    catch (Exception ex)
                    {
                        // A failure while ending the call is reported on the manual operation, so
                        // a caller waiting in EndOpenDtmUi is not left blocked.
                        asnycOpenDtmUiOperation.ReportFailure(ex);
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // A synchronous failure of the Begin call goes through the same operation, so
                // callers always learn the outcome through EndOpenDtmUi.
                asnycOpenDtmUiOperation.ReportFailure(ex);
            }
        }

        /// <summary>
        /// begin open DTM UI.
        /// </summary>
        /// <param name="functionId">Id of function.</param>
        /// <param name="label">label of function.</param>
        /// <param name="help">help of function.</param>
        /// <param name="asnycOpenDtmUiOperation">Object of Asychronous operation</param>
        private void OpenDtmUiModal(Guid functionId, string label, string help, ManualAsyncResult<InvokeId> asnycOpenDtmUiOperation)
        {
            try
            {
                this._uipServiceProxy.BeginOpenDtmUiModal(functionId, label, help, ar =>
                {
                    try
                    {
                        // The modal call returns no invoke id, so completion is reported with
                        // null.
                        this._uipServiceProxy.EndOpenDtmUiModal(ar);
                        asnycOpenDtmUiOperation.ReportCompletion(null);
                    }
                    catch (Exception ex)
                    {
                        asnycOpenDtmUiOperation.ReportFailure(ex);
                    }
                }, null);
            }
            catch (Exception ex)
            {
                asnycOpenDtmUiOperation.ReportFailure(ex);
            }
        }

        /// <summary>
        /// Begins the open DTM UI method implements interface method of IFrame.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the async.</param>
        /// <returns>Return IAsync result.</returns>
        public IAsyncResult BeginOpenDtmUi(Guid functionId, AsyncCallback callback, object asyncState)
        {
            // Opens with a null label and null help text.
            return this.BeginOpenDtmUi(functionId, null, null, callback, asyncState);
        }

        /// <summary>
        /// Ends the open DTM UI method implements interface function of IFrame.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>Return InvokeId.</returns>
        public InvokeId EndOpenDtmUi(IAsyncResult asyncResult)
        {
            // Only results returned by BeginOpenDtmUi on this class may be passed in. Any other
            // IAsyncResult makes the cast throw InvalidCastException.
            var asnycOpenDtmUiOperation = (ManualAsyncResult<InvokeId>)asyncResult;
            // Blocks the calling thread until the callback reports completion or failure.
            asnycOpenDtmUiOperation.AsyncWaitHandle.WaitOne();
            return asnycOpenDtmUiOperation.Result;
        }

        /// <summary>
        /// Begin Modal implements interface method of IFrame
        /// </summary>
        /// <param name="functionId">The Function Id.</param>
        /// <param name="label">The Label.</param>
        /// <param name="help">The Help.</param>
        /// <param name="callback">The Asynchronous operation.</param>
        /// <param name="asyncState">State of Asynchronous operation.</param>
        /// <returns>The Asynchronous operation</returns>
        public IAsyncResult BeginOpenDtmUiModal(Guid functionId, string label, string help, AsyncCallback callback, object asyncState)
        {
            // The public modal call goes straight to the proxy and does not use the manual
            // operation. Its result must therefore be ended with EndOpenDtmUiModal, never with
            // EndOpenDtmUi.
            return this._uipServiceProxy.BeginOpenDtmUiModal(functionId, label, help, callback, asyncState);
        }

        /// <summary>
        /// Begin Modal implements interface method of IFrame
        /// </summary>
        /// <param name="functionId">The Function Id.</param>
        /// <param name="callback">The Callback.</param>
        /// <param name="asyncState">State of Asynchronous operation.</param>
        /// <returns>The Asynchronous operation</returns>
        public IAsyncResult BeginOpenDtmUiModal(Guid functionId, AsyncCallback callback, object asyncState)
        {
            // Opens modally with a null label and null help text.
            return this.BeginOpenDtmUiModal(functionId, null, null, callback, asyncState);
        }

        /// <summary>
        /// End Modal implements interface method of IFrame
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation</param>
        public void EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            // asyncResult must come from BeginOpenDtmUiModal on this class, because it is the
            // proxy's own async result.
            this._uipServiceProxy.EndOpenDtmUiModal(asyncResult);
        }

        /// <summary>
        /// begin close DTM UI implements interface method of IFrame
        /// </summary>
        /// <param name="invokeId">Invoke Id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Asynchronous.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            // The InvokeId passed here is the one EndOpenDtmUi returned for the screen being
            // closed.
            return this._uipServiceProxy.BeginCloseDtmUi(invokeId, callback, asyncState);
        }

        /// <summary>
        /// End Close implements interface method of IFrame
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation</param>
        public void EndCloseDtmUi(IAsyncResult asyncResult)
        {
            // asyncResult must come from BeginCloseDtmUi, because it is handed back to the proxy
            // unchanged.
            this._uipServiceProxy.EndCloseDtmUi(asyncResult);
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
            // The WPF enums are turned into the backend enums by name, and case is ignored. For
            // example, WPF "OKCancel" matches backend "OkCancel". A WPF name with no backend
            // counterpart makes Enum.Parse throw ArgumentException.
            var msgboxResult = this._messageBoxService.ShowMessageBox(
                messageBoxText,
                caption,
                (global::Fdi.Ui.Web.Backend.MessageBoxButton)Enum.Parse(typeof(global::Fdi.Ui.Web.Backend.MessageBoxButton), button.ToString(), true),
                (global::Fdi.Ui.Web.Backend.MessageBoxImage)Enum.Parse(typeof(global::Fdi.Ui.Web.Backend.MessageBoxImage), icon.ToString(), true),
                (global::Fdi.Ui.Web.Backend.MessageBoxResult)Enum.Parse(typeof(global::Fdi.Ui.Web.Backend.MessageBoxResult), defaultResult.ToString(), true));
            // The backend result is mapped back to the WPF result by name in the same
            // case-insensitive way.
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), msgboxResult.ToString(), true);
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
        /// <returns>Return message box result.</returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            // The caption is empty and there is a single OK button.
            return this.ShowMessageBox(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        /// Method for progress UIP
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="cancelCallback">The cancel callback.</param>
        /// <returns>
        /// Return progress UI. The type fo Progress UI <see cref="IProgressUi"/>
        /// </returns>
        public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            // The progress UI is created by the host window on the calling thread. No dispatcher
            // marshalling is done here.
            return this._uipHostWindow.ShowProgress(message, cancelCallback);
        }

        /// <summary>
        /// Message box is closed
        /// </summary>
        /// <param name="messageBoxWindowHandle">The message box window handle.</param>
        private void MessageBoxClosed(IntPtr messageBoxWindowHandle)
        {
            try
            {
                this._uipServiceProxy.MessageBoxClosed(messageBoxWindowHandle);
            }
            catch (Exception ex)
            {
                this.TraceEvent(TraceEventTypes.Error, string.Empty, "Error occured while displaying message box. Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// This method get traces from UIP and push to console
        /// </summary>
        /// <param name="eventType">Event Type</param>
        /// <param name="classification">The classification.</param>
        /// <param name="message">The message.</param>
        /// <param name="data">The data.</param>
        public void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data)
        {
            // Trace output goes to the injected trace, not over the service contract.
            this._uipTrace.TraceData(eventType, classification, message, data);
        }

        /// <summary>
        /// This method get traces from UIP and push to console
        /// </summary>
        /// <param name="eventType">Event Type</param>
        /// <param name="classification">The classification.</param>
        /// <param name="message">The message.</param>
        public void TraceEvent(TraceEventTypes eventType, string classification, string message)
        {
            // The event is forwarded unchanged to the injected trace.
            this._uipTrace.TraceEvent(eventType, classification, message);
        }

        /// <summary>
        /// Loads the settings method for user settings.
        /// </summary>
        /// <returns>Return fdi list of UserSetting.</returns>
        public FdiList<UserSetting> LoadUserSettings()
        {
            // User settings are loaded from the main application over the service contract.
            return this._uipServiceProxy.LoadUserSettings();
        }

        /// <summary>
        /// Saves the user settings method for user settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void SaveUserSettings(FdiList<UserSetting> settings)
        {
            // The list is sent as given. No merging or validation is done here.
            this._uipServiceProxy.SaveUserSettings(settings);
        }

        /// <summary>
        /// begin import method for import.
        /// </summary>
        /// <param name="suggestedFileName">Suggested file name.</param>
        /// <param name="filter">The filter .</param>
        /// <param name="suggestedFilterIndex">Suggested filter index.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginInitImport(string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            // Import runs as init, then one or more reads, then finish. The calls are forwarded
            // unchanged, so the order is enforced on the other side of the contract.
            return this._uipServiceProxy.BeginInitImport(suggestedFileName, filter, suggestedFilterIndex, callback, asyncState);
        }

        /// <summary>
        /// End method for init import.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>Return init import response.</returns>
        public InitImportResponse EndInitImport(IAsyncResult asyncResult)
        {
            return this._uipServiceProxy.EndInitImport(asyncResult);
        }

        /// <summary>
        /// begin read method for import.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="maxLength">Maximum length.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginReadImport(uint fileHandle, int maxLength, AsyncCallback callback, object asyncState)
        {
            // The handle and maxLength are passed through unchanged. How a short or empty read is
            // signalled is decided by the service.
            return this._uipServiceProxy.BeginReadImport(fileHandle, maxLength, callback, asyncState);
        }

        /// <summary>
        /// End method for read import.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>Return byte array.</returns>
        public byte[] EndReadImport(IAsyncResult asyncResult)
        {
            return this._uipServiceProxy.EndReadImport(asyncResult);
        }

        /// <summary>
        /// begin Finish method for import.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginFinishImport(uint fileHandle, AsyncCallback callback, object asyncState)
        {
            // Finish ends the import sequence for this handle.
            return this._uipServiceProxy.BeginFinishImport(fileHandle, callback, asyncState);
        }

        /// <summary>
        /// End method for Finish import.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        public void EndFinishImport(IAsyncResult asyncResult)
        {
            this._uipServiceProxy.EndFinishImport(asyncResult);
        }

        /// <summary>
        /// begin init export.
        /// </summary>
        /// <param name="suggestedFileName">Suggested file name.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="suggestedFilterIndex">Suggested filter index.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginInitExport(string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            // Export runs as init, then writes, then finish. Each call is forwarded to the service
            // as is.
            return this._uipServiceProxy.BeginInitExport(suggestedFileName, filter, suggestedFilterIndex, callback, asyncState);
        }

        /// <summary>
        /// end init export.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>Return init export response.</returns>
        public InitExportResponse EndInitExport(IAsyncResult asyncResult)
        {
            return this._uipServiceProxy.EndInitExport(asyncResult);
        }

        /// <summary>
        /// begin write export.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="data">The data.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginWriteExport(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState)
        {
            // The data buffer is forwarded as given for the handle from the export init.
            return this._uipServiceProxy.BeginWriteExport(fileHandle, data, callback, asyncState);
        }

        /// <summary>
        /// End method for write export.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        public void EndWriteExport(IAsyncResult asyncResult)
        {
            this._uipServiceProxy.EndWriteExport(asyncResult);
        }

        /// <summary>
        /// begin finish export.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="doSave">if set to <c>true</c> [do save].</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginFinishExport(uint fileHandle, bool doSave, AsyncCallback callback, object asyncState)
        {
            // doSave is passed through; the service decides whether the written data is kept.
            return this._uipServiceProxy.BeginFinishExport(fileHandle, doSave, callback, asyncState);
        }

        /// <summary>
        /// End method for finish export.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        public void EndFinishExport(IAsyncResult asyncResult)
        {
            this._uipServiceProxy.EndFinishExport(asyncResult);
        }

        /// <summary>
        /// begin init open default application.
        /// </summary>
        /// <param name="suggestedFileName">Suggested file name.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginInitOpenDefaultApplication(string suggestedFileName, AsyncCallback callback, object asyncState)
        {
            // Opening in the default application runs as init, then writes, then finish, all over
            // the service contract.
            return this._uipServiceProxy.BeginInitOpenDefaultApplication(suggestedFileName, callback, asyncState);
        }

        /// <summary>
        /// end of init open default application.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>Return uint.</returns>
        public uint EndInitOpenDefaultApplication(IAsyncResult asyncResult)
        {
            // The returned uint is the handle that the write and finish calls take.
            return this._uipServiceProxy.EndInitOpenDefaultApplication(asyncResult);
        }

        /// <summary>
        /// begin write open default application.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="data">The data.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginWriteOpenDefaultApplication(uint fileHandle, byte[] data, AsyncCallback callback, object asyncState)
        {
            return this._uipServiceProxy.BeginWriteOpenDefaultApplication(fileHandle, data, callback, asyncState);
        }

        /// <summary>
        /// end of write open default application.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        public void EndWriteOpenDefaultApplication(IAsyncResult asyncResult)
        {
            this._uipServiceProxy.EndWriteOpenDefaultApplication(asyncResult);
        }

        /// <summary>
        /// begin finish open default application.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="doOpen">if set to <c>true</c> [do open].</param>
        /// <param name="callback">The callback.</param>
        /// <param name="asyncState">State of the Async.</param>
        /// <returns>Return Asynchronous result.</returns>
        public IAsyncResult BeginFinishOpenDefaultApplication(uint fileHandle, bool doOpen, AsyncCallback callback, object asyncState)
        {
            // doOpen is passed through; the service decides whether the file is actually opened.
            return this._uipServiceProxy.BeginFinishOpenDefaultApplication(fileHandle, doOpen, callback, asyncState);
        }

        /// <summary>
        /// end of finish open default application.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        public void EndFinishOpenDefaultApplication(IAsyncResult asyncResult)
        {
            this._uipServiceProxy.EndFinishOpenDefaultApplication(asyncResult);
        }
    }
}
