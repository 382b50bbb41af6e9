/*
 * Turns FDT audit trail notifications into one FDT audit trail XML document and hands it to the
 * outgoing event manager inside a transaction. Notify calls ToXml, which walks the notification
 * list and writes one AuditTrailEvent for each parameter change, function start, function end or
 * recognised device-status message. GetDeviceStatus decides whether a general message qualifies.
 * When no notification yields an event, ToXml returns an empty string and Notify sends nothing.
 */
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    internal sealed class FdtAuditTrail : DtmAdapterService, IAuditTrail
    {
        /// <summary>
        /// Member names are written verbatim as the statusFlag attribute, so renaming a member
        /// changes the XML output. DeviceStatusNotSet marks a message that is not a device-status
        /// message and is never written.
        /// </summary>
        private enum DeviceStatus { ok, warning, error, invalid, DeviceStatusNotSet };

        public FdtAuditTrail([Inject] IDtmAdapterServiceEnvironment env)
            : base(env)
        {
        }

        /// <summary>
        /// The description is stamped onto every event as its descriptor. The outgoing event
        /// manager is resolved from the container on each call rather than kept.
        /// </summary>
        public void Notify(FdtList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            string xmlText = ToXml(auditTrailNotifications, description, Logger, Alize);

            if (!string.IsNullOrEmpty(xmlText))
            {
                var outgoingEventManager = base.IoC.GetInstance<IOutgoingEventManager>();
                // OnEndTransaction runs whether or not OnStartTransaction returned true. The XML
                // is only sent when the start returned true.
                if (outgoingEventManager.OnStartTransaction())
                {
                    outgoingEventManager.OnAuditTrailEvent(xmlText);
                }
                outgoingEventManager.OnEndTransaction();
            }
        }

        #region MappingFromFdtToXml

        /// <summary>
        /// Deteminates whether the message handles a device status change. Then the message is mapped to the corresponding DeviceStatus enum.
        /// </summary>
        private static DeviceStatus GetDeviceStatus(string message)
        {
            // The checks are independent ifs, so the last matching word wins in the order ok,
            // warning, error, invalid. "Device state changed from error to ok" contains both error
            // and ok and yields error. A message lacking "device", or lacking both "status" and
            // "state", stays DeviceStatusNotSet. Matching is case-insensitive and works on
            // substrings.
            DeviceStatus status = DeviceStatus.DeviceStatusNotSet;
            if (message.IndexOf("device", System.StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                if (message.IndexOf("status", System.StringComparison.InvariantCultureIgnoreCase) > -1 || message.IndexOf("state", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    if (message.IndexOf("ok", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        status = DeviceStatus.ok;
                    }
                    if (message.IndexOf("warning", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        status = DeviceStatus.warning;
                    }
                    if (message.IndexOf("error", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        status = DeviceStatus.error;
                    }
                    if (message.IndexOf("invalid", System.StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        status = DeviceStatus.invalid;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Returns a complete UTF-8 XML document, or an empty string when the list is null, empty
        /// or holds nothing that maps to an event.
        /// </summary>
        private static string ToXml(FdtList<AuditTrailNotification> auditTrailNotifications, string description, IDtmLogger logger, ZenbeFen.FdiDtm.Core.ILocalizer alize)
        {
            string result = string.Empty;

            bool hasAuditTrailEvent = false;
            if (auditTrailNotifications is null || auditTrailNotifications.Count == 0)
                return result;

            MemoryStream stream = new MemoryStream();
            var settings = new XmlWriterSettings();
            // UTF8Encoding(false) keeps a byte-order mark out of the stream, so the string decoded
            // at the end starts with the XML declaration.
            settings.Encoding = new UTF8Encoding(false);
            settings.ConformanceLevel = ConformanceLevel.Document;

            XmlWriter writer = XmlWriter.Create(stream, settings);

            writer.WriteStartDocument();
            writer.WriteStartElement("FDT", "x-schema:DTMAuditTrailSchema.xml");
            // Declares the fdt prefix. Every attribute below is written with prefix fdt and a null
            // namespace, which resolves through this declaration.
            writer.WriteAttributeString("xmlns", "fdt", null, "x-schema:FDTDataTypesSchema.xml");
            // Each notification is tested against all four types with separate ifs. A notification
            // matching none of them produces nothing and is not logged.
            foreach (var notification in auditTrailNotifications)
            {
                // translates generic audit trail notification into fdt audit trail xml message
                if (notification is ParameterChangeNotification)
                {
                    hasAuditTrailEvent = true;
                    ParameterChangeNotification parameterChangeNotification = notification as ParameterChangeNotification;
                    writer.WriteStartElement("AuditTrailEvent");
                    if (!string.IsNullOrEmpty(description))
                    {
                        writer.WriteAttributeString("fdt", "descriptor", null, description);
                    }
                    writer.WriteStartElement("AuditTrailVariableEvent");
                    // The variable name comes from BeforeChange only. ChangedFrom and ChangedTo
                    // carry the display values from before and after the change.
                    writer.WriteAttributeString("fdt", "name", null, parameterChangeNotification.BeforeChange.Name);
                    writer.WriteStartElement("ChangedFrom");
                    writer.WriteStartElement("AuditTrailVariable");
                    writer.WriteAttributeString("fdt", "display", null, parameterChangeNotification.BeforeChange.Value);
                    writer.WriteEndElement(); //AuditTrailVariable
                    writer.WriteEndElement(); //ChangedFrom
                    writer.WriteStartElement("ChangedTo");
                    writer.WriteStartElement("AuditTrailVariable");
                    writer.WriteAttributeString("fdt", "display", null, parameterChangeNotification.AfterChange.Value);
                    writer.WriteEndElement(); //AuditTrailVariable
                    writer.WriteEndElement(); //ChangedTo
                    writer.WriteEndElement(); //AuditTrailVariableEvent
                    writer.WriteEndElement(); //AuditTrailEvent
                }
                if (notification is FunctionStartNotification)
                {
                    hasAuditTrailEvent = true;
                    FunctionStartNotification functionStartNotification = notification as FunctionStartNotification;
                    writer.WriteStartElement("AuditTrailEvent");
                    if (!string.IsNullOrEmpty(description))
                    {
                        writer.WriteAttributeString("fdt", "descriptor", null, description);
                    }
                    writer.WriteStartElement("AuditTrailFunctionEvent");
                    // The display text joins the function name and the localized text for "Start"
                    // with a space.
                    writer.WriteAttributeString("fdt", "display", null, functionStartNotification.FunctionName + " " + ZenbeFen.FdiDtm.Core.Extensions.ILocalizerExtensions.Loc("Start", alize));
                    writer.WriteEndElement(); //AuditTrailFunctionEvent
                    writer.WriteEndElement(); //AuditTrailEvent
                }
                if (notification is FunctionEndNotification)
                {
                    hasAuditTrailEvent = true;
                    FunctionEndNotification functionEndNotification = notification as FunctionEndNotification;
                    writer.WriteStartElement("AuditTrailEvent");
                    if (!string.IsNullOrEmpty(description))
                    {
                        writer.WriteAttributeString("fdt", "descriptor", null, description);
                    }
                    writer.WriteStartElement("AuditTrailFunctionEvent");
                    // The display text is the name, a space, the localized "End", then the
                    // localized result state in parentheses. With the texts Reset, End and
                    // Succeeded it reads "Reset End (Succeeded)".
                    writer.WriteAttributeString("fdt", "display", null, functionEndNotification.FunctionName + " " + ZenbeFen.FdiDtm.Core.Extensions.ILocalizerExtensions.Loc("End", alize) + " (" + Extensions.LocalizationExtensions.Loc(functionEndNotification.ResultState, alize) + ")");
                    writer.WriteEndElement(); //AuditTrailFunctionEvent
                    writer.WriteEndElement(); //AuditTrailEvent
                }
                if (notification is GeneralNotification)
                {
                    GeneralNotification generalNotification = notification as GeneralNotification;
                    DeviceStatus deviceStatus = GetDeviceStatus(generalNotification.Message);
                    // A general message only becomes an event when GetDeviceStatus classifies it.
                    // The enum name, such as warning, becomes the statusFlag.
                    if (deviceStatus != DeviceStatus.DeviceStatusNotSet)
                    {
                        hasAuditTrailEvent = true;
                        writer.WriteStartElement("AuditTrailEvent");
                        if (!string.IsNullOrEmpty(description))
                        {
                            writer.WriteAttributeString("fdt", "descriptor", null, description);
                        }
                        writer.WriteStartElement("AuditTrailDeviceStatusEvent");
                        writer.WriteAttributeString("fdt", "statusFlag", null, deviceStatus.ToString());
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    else
                    {
                        // Unclassified general messages are logged at info level and otherwise
                        // dropped.
                        logger.LogInfo(generalNotification, "received unknown general notification: " + generalNotification.Message);
                    }
                }
            }
            // The root element and the document are closed only when at least one event was
            // written. Otherwise the partial document in the stream is discarded and the empty
            // string is returned.
            if (hasAuditTrailEvent)
            {
                writer.WriteEndElement(); // FDT
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();

                // Flush and Close come before ToArray so that no buffered part of the document is
                // missing from the stream.
                result = Encoding.UTF8.GetString(stream.ToArray());
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }

        #endregion
    }
}
