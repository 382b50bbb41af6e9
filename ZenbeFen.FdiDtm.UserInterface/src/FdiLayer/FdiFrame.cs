/*
 * Acts as the FDI frame that a UIP talks to. The explicit IFdiFrame and IFrame properties all
 * return this object, so trace, audit trail and frame UI requests come back here. Trace calls go
 * to the inherited Logger at the matching severity and are dropped once IsClosed is set. Audit
 * trail notifications are logged by their description only. Message box and progress requests pass
 * to the inherited FrameUi, and the FDT progress it returns is wrapped for FDI callers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Fdi;
using Fdi.Frame;
using Fdi.Frame.AuditTrail;
using Fdi.Frame.Ui;

using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.UserInterface;
using ZenbeFen.FdiDtm.Common;
// The FDT standard has an InvokeId of its own; the FDI one is meant here.
using InvokeId = Fdi.InvokeId;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    internal class FdiFrame : GuiServiceComponent, IFdiFrame, ITrace, IAuditTrail, IFrameUi
    {
        public static class TraceLevel
        {
            /// <summary>
            /// All is mapped to Verbose.
            /// </summary>
            public const TraceEventTypes All = TraceEventTypes.Verbose;
        }

        #region ITrace

        /// <summary>
        /// Joins the message and each data item's ToString on separate lines, then logs the result
        /// through TraceEvent. For example, "Read" with data 1 and "x" becomes "Read", "1" and "x"
        /// on three lines.
        /// </summary>
        public void TraceData(TraceEventTypes eventType, string classification, string message, params object[] data)
        {
            var messageBuilder = new System.Text.StringBuilder();
            messageBuilder.Append(message);
            foreach (var dataItem in data)
            {
                messageBuilder.Append(Environment.NewLine);
                messageBuilder.Append(dataItem.ToString());
            }
            this.TraceEvent(eventType, classification, messageBuilder.ToString());
        }

        public void TraceEvent(TraceEventTypes eventType, string classification, string message)
        {
            // Traces that arrive after the frame is closed are discarded without logging.
            if (!IsClosed)
            {
                // Empty values are replaced with placeholder text, so the logger always gets a
                // non-empty classification and message.
                if (string.IsNullOrEmpty(classification))
                {
                    classification = "Empty Classification";
                }


                if (string.IsNullOrEmpty(message))
                {
                    message = "Empty message";
                }
                // Critical is logged as an error, and any event type not listed here is logged as
                // information.
                switch (eventType)
                {

                    case TraceEventTypes.Critical:
                    case TraceEventTypes.Error:
                        base.Logger.LogError(classification, message);
                        break;

                    case TraceEventTypes.Information:
                        base.Logger.LogInfo(classification, message);
                        break;

                    case TraceEventTypes.Verbose:
                        base.Logger.LogVerbose(classification, message);
                        break;

                    case TraceEventTypes.Warning:
                        base.Logger.LogWarning(classification, message);
                        break;

                    default:
                        base.Logger.LogInfo(classification, message);
                        break;
                }
            }
        }

        #endregion ITrace

        #region IFdiAuditTrail

        public void Notify( FdiList<AuditTrailNotification> auditTrailNotifications, 
                            string description, 
                            bool isOnlineNotification)
        {
            // Only the description reaches the log; the notification list and the online flag are
            // not recorded.
            this.Logger.LogInfo(this, "FdiAuditTrail message: {0}", description);
        }

        #endregion IFdiAuditTrail

        #region Constructors

        public FdiFrame([ZenbeFen.Infrastructure.LightInject.Inject] IGuiEnvironment environment) 
            : base(environment)
        {
        }
        #endregion  Constructors

        #region IFdiFrame

  
        /// <summary>
        /// Both interface sets resolve to this object, so trace, audit trail and UI calls made
        /// through either interface land in this class.
        /// </summary>
        IFrameUi IFdiFrame.FrameUi
        {
            get { return this; }
        }

        ITrace IFdiFrame.Trace
        {
            get { return this; }
        }

        IAuditTrail IFdiFrame.AuditTrail
        {
            get { return this; }
        }

        /// <summary>
        /// Both IFdiFrame and IFrame report the version from FdiTechnology.Version.
        /// </summary>
        Version IFdiFrame.Version
        {
            get { return FdiTechnology.Version; }
        }

        IFrameUi IFrame.FrameUi => this;

        ITrace IFrame.Trace => this;

        IAuditTrail IFrame.AuditTrail => this;

        Version IFrame.Version => FdiTechnology.Version;

        /// <summary>
        /// User settings belong to one UIP each (IUserSettings is resolved by the UIP id), so the frame has none of
        /// its own.
        /// </summary>
        IUserSettings IFrame.UserSettings => throw new NotSupportedException();

        #endregion IFdiFrame


        #region Closing

        /// <summary>
        /// Set from outside this class; within it only TraceEvent reads it.
        /// </summary>
        public bool IsClosed { get; set; }

        #endregion Closing

        #region Service methods

        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            return null;
        }

        public IAsyncResult BeginOpenDtmUi(Guid functionId, AsyncCallback callback, object asyncState)
        {
            return null;
        }

        public IAsyncResult BeginOpenDtmUiModal(Guid functionId, AsyncCallback callback, object asyncState)
        {
            return null;
        }

        public void EndCloseDtmUi(IAsyncResult asyncResult)
        {   
        }

        public InvokeId EndOpenDtmUi(IAsyncResult asyncResult)
        {
            return null;
        }

        public void EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
        }

        /// <summary>
        /// The FrameUi used here is not an explicit interface property returning this but a member
        /// of the base component, so these calls do not recurse into this class.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption, button, icon, defaultResult);
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption, button, icon);
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption, button);
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText, caption);
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            return this.FrameUi.ShowMessageBox(messageBoxText);
        }
        /// <summary>
        /// The FDI cancel callback is wrapped in a delegate that invokes it and then always returns
        /// true. The FDT progress that comes back is wrapped by ToFdi for FDI callers.
        /// </summary>
        public IProgressUi ShowProgress(string message, Fdi.Frame.Ui.CancelEventHandler cancelCallback)
        {
            return this.FrameUi.ShowProgress(message, () =>
            {
                cancelCallback.Invoke();
                return true;
            }).ToFdi();
        }

        #endregion Service methods


    }





}
