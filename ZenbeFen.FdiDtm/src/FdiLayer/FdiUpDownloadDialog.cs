/*
 * Answers up/download dialog requests without any user interaction. Progress updates go to the
 * progress connector. Warnings, errors and fatal messages are written to the logger and also
 * appended, with localized labels, to a text buffer while setting the matching flag. Developer
 * messages and questions are only logged. Every request completes its callback synchronously
 * before returning, and afterwards the caller can read the collected text through GetMessages and
 * check AreErrorsPresent and AreWarningsPresent.
 */
using System;
using System.Text;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using Fdi.DeviceModelServices.Managed;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.FdiDtm.FdiLayer
{
    internal sealed class FdiUpDownloadDialog : IUpDownloadDialog
    {
        private readonly IProgressConnector _ProgressConnector;
        private readonly ILocalizer alize;

        private readonly IDtmLogger _Logger;
        /// <summary>
        /// Holds only the user-facing messages; developer messages and questions never reach it.
        /// Nothing here clears it, so text accumulates for the life of the instance.
        /// </summary>
        private readonly StringBuilder _Messages;

        public FdiUpDownloadDialog(IProgressConnector progressConnector, IDtmLogger logger, ILocalizer localizer)
        {
            _ProgressConnector = progressConnector;
            _Logger = logger;
            this.alize = localizer;
            _Messages = new StringBuilder();
            AreErrorsPresent = false;
            AreWarningsPresent = false;
        }

        void IUpDownloadDialog.StartUpdateProgressInfo(CallIdentifier callIdentifier, float progressInPercent, string message, ICallback<VoidResult> callback)
        {
            _ProgressConnector.Update(progressInPercent.ToPercent(), message);

            // Completing the callback at once lets the asynchronous caller continue without
            // waiting for any dialog.
            callback.OnFinished(callIdentifier, default(VoidResult));
        }

        void IUpDownloadDialog.StartShowWarning(CallIdentifier callIdentifier, IUpDownloadDialog.MessageDescriptor messageDescriptor, String message, String details, ICallback<VoidResult> callback)
        {
            AreWarningsPresent = true;
            // Each warning adds two lines: the localized "Warning" label with the message, then
            // the localized "Details" label with the details. For example, message "Timeout" gives
            // "<Warning label>: Timeout" followed by the details line.
            _Messages.AppendFormat("{0}: {1}", alize.Loc("Warning"), message);
            _Messages.Append(Environment.NewLine);
            _Messages.AppendFormat("{0}: {1}", alize.Loc("Details"), details);
            _Messages.Append(Environment.NewLine);
            _Logger.LogWarning(this, message + Environment.NewLine + details);
            callback.OnFinished(callIdentifier, default(VoidResult));
        }

        void IUpDownloadDialog.StartShowDeveloperWarning(CallIdentifier callIdentifier, IUpDownloadDialog.MessageDescriptor messageDescriptor, String message, String details, ICallback<VoidResult> callback)
        {
            // Developer warnings are logged with a prefix but change neither the flags nor the
            // collected text.
            _Logger.LogWarning(this, "[DEVELOPER] " + message + Environment.NewLine + details);
            callback.OnFinished(callIdentifier, default(VoidResult));
        }

        void IUpDownloadDialog.StartShowError(CallIdentifier callIdentifier, IUpDownloadDialog.MessageDescriptor messageDescriptor, String message, String details, ICallback<ErrorDialogResult> callback)
        {
            AreErrorsPresent = true;
            _Messages.AppendFormat("{0}: {1}", alize.Loc("Error"), message);
            _Messages.Append(Environment.NewLine);
            _Messages.AppendFormat("{0}: {1}", alize.Loc("Details"), details);
            _Messages.Append(Environment.NewLine);
            _Logger.LogError(this, message + Environment.NewLine + details);
            // Answering Continue lets the operation proceed after an error instead of being
            // stopped here.
            callback.OnFinished(callIdentifier, ErrorDialogResult.Continue);
        }

        void IUpDownloadDialog.StartShowDeveloperError(CallIdentifier callIdentifier, IUpDownloadDialog.MessageDescriptor messageDescriptor, String message, String details, ICallback<ErrorDialogResult> callback)
        {
            _Logger.LogError(this, "[DEVELOPER] " + message + Environment.NewLine + details);
            callback.OnFinished(callIdentifier, ErrorDialogResult.Continue);
        }

        void IUpDownloadDialog.StartShowFatal(CallIdentifier callIdentifier, IUpDownloadDialog.MessageDescriptor messageDescriptor, String message, String details, ICallback<VoidResult> callback)
        {
            // A fatal message is recorded exactly like an error, under the same localized "Error"
            // label; its callback carries no choice.
            AreErrorsPresent = true;
            _Messages.AppendFormat("{0}: {1}", alize.Loc("Error"), message);
            _Messages.Append(Environment.NewLine);
            _Messages.AppendFormat("{0}: {1}", alize.Loc("Details"), details);
            _Messages.Append(Environment.NewLine);
            _Logger.LogError(this, message + Environment.NewLine + details);
            callback.OnFinished(callIdentifier, default(VoidResult));
        }

        void IUpDownloadDialog.StartShowQuestion(CallIdentifier callIdentifier, IUpDownloadDialog.MessageDescriptor messageDescriptor, String message, String details, ICallback<ErrorDialogResult> callback)
        {
            _Logger.LogInfo(this, "[Question] " + message + Environment.NewLine + details);
            // Every question is answered Ignore automatically and is kept out of the collected
            // text and the flags.
            callback.OnFinished(callIdentifier, ErrorDialogResult.Ignore);
        }

        void IUpDownloadDialog.StartLogMessage(CallIdentifier callIdentifier, IUpDownloadDialog.LogSeverity severity, String message, ICallback<VoidResult> callback)
        {
            String messageSeverity;
            // Information only logs and adds an "Info" line, while Warning and Error also set
            // their flag. Unlike the Show methods, a single line is appended with no Details line.
            switch (severity)
            {
                case IUpDownloadDialog.LogSeverity.Information:
                    messageSeverity = alize.Loc("Info");
                    _Logger.LogInfo(this, message);
                    break;
                case IUpDownloadDialog.LogSeverity.Warning:
                    AreWarningsPresent = true;
                    messageSeverity = alize.Loc("Warning");
                    _Logger.LogWarning(this, message);
                    break;
                case IUpDownloadDialog.LogSeverity.Error:
                    AreErrorsPresent = true;
                    messageSeverity = alize.Loc("Error");
                    _Logger.LogError(this, message);
                    break;
                default:
                    // An unknown severity throws before anything is appended or the callback is
                    // completed.
                    throw new ArgumentOutOfRangeException("severity", severity, null);
            }
            _Messages.AppendFormat("{0}: {1}", messageSeverity, message);
            _Messages.Append(Environment.NewLine);
            callback.OnFinished(callIdentifier, VoidResult.Value);
        }

        public String GetMessages()
        {
            // Returns an empty string when nothing has been recorded.
            return _Messages.ToString();
        }

        /// <summary>
        /// Public setters let a caller reset a flag, though the collected text stays as it is.
        /// </summary>
        public Boolean AreErrorsPresent { get; set; }

        public Boolean AreWarningsPresent { get; set; }
    }
}
