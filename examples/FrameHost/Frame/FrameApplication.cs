// Stand-in for the frame application's services a DTM uses (FDT 2 Fdt.Frame IFrame, IFrameUi, IAuditTrail and the
// Common Components' IFunctionController): message boxes are printed and answered with OK, audit-trail entries
// and the DTM's functions and UI events are kept for the caller to look at. No windows are opened.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;
using Fdt.Frame.Ui;

namespace FrameHost.Frame
{
    /// <summary>
    /// One object serves all four frame roles: AuditTrail and FrameUi return this, and the
    /// collected lists are read back through copy-returning properties.
    /// </summary>
    public sealed class FrameApplication : IFrame, IFrameUi, IAuditTrail, IFunctionController
    {
        private readonly List<string> _MessageBoxes = new List<string>();
        private readonly List<string> _AuditTrail = new List<string>();
        private readonly List<DtmEventMessage> _UiEvents = new List<DtmEventMessage>();

        public IAuditTrail AuditTrail => this;
        public IFrameUi FrameUi => this;
        /// <summary>
        /// These frame services are not offered, so each of these properties returns null.
        /// </summary>
        public IPhysicalTopology PhysicalTopology => null;
        public IProcessImageValidation ProcessImageValidation => null;
        public ITopology Topology => null;
        public ITrace Trace => null;
        /// <summary>
        /// The frame reports itself as FDT version 2.1.
        /// </summary>
        public Version FdtVersion { get; } = new Version(2, 1);

        /// <summary>Texts of the message boxes the DTM showed ("caption: text").</summary>
        public IReadOnlyList<string> MessageBoxes { get { lock (_MessageBoxes) return _MessageBoxes.ToList(); } }

        /// <summary>Descriptions of the audit-trail notifications the DTM sent.</summary>
        public IReadOnlyList<string> AuditTrailEntries { get { lock (_AuditTrail) return _AuditTrail.ToList(); } }

        /// <summary>The function list the DTM gave the frame last.</summary>
        public FunctionInfo Functions { get; private set; }

        /// <summary>
        /// A copy, taken under the lock, of the events received through SendUiFunctionEvent, in
        /// arrival order.
        /// </summary>
        public IReadOnlyList<DtmEventMessage> UiEvents { get { lock (_UiEvents) return _UiEvents.ToList(); } }

        /// <summary>
        /// Quiet only stops the console echo; message boxes are still recorded in MessageBoxes.
        /// </summary>
        public bool Quiet { get; set; }

        /// <summary>
        /// The shorter overloads chain to the five-argument one with an empty caption, an OK
        /// button, no icon and OK as the default result.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText) => ShowMessageBox(messageBoxText, string.Empty);
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption) => ShowMessageBox(messageBoxText, caption, MessageBoxButton.OK);
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button) => ShowMessageBox(messageBoxText, caption, button, MessageBoxImage.None);
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => ShowMessageBox(messageBoxText, caption, button, icon, MessageBoxResult.OK);

        /// <summary>
        /// No user is asked. YesNo and YesNoCancel are answered with Yes, and every other button
        /// set, such as OKCancel, with OK.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            lock (_MessageBoxes)
            {
                _MessageBoxes.Add($"{caption}: {messageBoxText}");
            }
            if (!Quiet)
            {
                // Line breaks become spaces so each box prints on one line. "\r\n" is replaced
                // first, so "a\r\nb" becomes "a b", not "a  b".
                Console.WriteLine($"  [message box] {caption}: {messageBoxText.Replace("\r\n", " ").Replace("\n", " ")}");
            }
            return button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? MessageBoxResult.Yes : MessageBoxResult.OK;
        }

        /// <summary>
        /// Only the description is kept; the notification list and the online flag are not stored.
        /// </summary>
        public void Notify(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            lock (_AuditTrail)
            {
                _AuditTrail.Add(description);
            }
        }

        public void SetFunctions(FunctionInfo functionInfo)
        {
            // Each call replaces the previous function list; earlier lists are not kept.
            Functions = functionInfo;
        }

        public void SendUiFunctionEvent(DtmEventMessage eventMessage)
        {
            lock (_UiEvents)
            {
                _UiEvents.Add(eventMessage);
            }
        }

        /// <summary>
        /// Opening or closing DTM user interfaces is not supported: each Begin and End method
        /// throws NotSupportedException.
        /// </summary>
        public IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState) => throw new NotSupportedException("The frame stand-in opens no windows.");
        public void EndOpenDtmUi(IAsyncResult asyncResult) => throw new NotSupportedException("The frame stand-in opens no windows.");
        public IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState) => throw new NotSupportedException("The frame stand-in opens no windows.");
        public FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult) => throw new NotSupportedException("The frame stand-in opens no windows.");
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState) => throw new NotSupportedException("The frame stand-in opens no windows.");
        public void EndCloseDtmUi(IAsyncResult asyncResult) => throw new NotSupportedException("The frame stand-in opens no windows.");
        /// <summary>
        /// No progress UI exists: null is returned, and the cancel callback is never called.
        /// </summary>
        public IProgressUi ShowProgress(string message, Fdt.Frame.Ui.CancelEventHandler cancelCallback) => null;
    }
}
