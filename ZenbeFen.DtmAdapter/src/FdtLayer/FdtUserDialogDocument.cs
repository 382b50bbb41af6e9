using System.IO;
using System.Text;
using System.Windows;
using System.Xml;

using ZenbeFen.DtmAdapter.Core;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    /// <summary>
    /// Container for user prompt and it's possible replies.
    /// </summary>
    internal sealed class FdtUserDialogDocument
    {
        /// <summary>
        /// Gets the text displayed to the user.
        /// </summary>
        public string UserMessage { get; private set; }
        /// <summary>
        /// Gets the caption of the window.
        /// </summary>
        public string Caption { get; private set; }
        /// <summary>
        /// Gets the button's on the user prompt.
        /// </summary>
        public MessageBoxButton Button { get; private set; }
        /// <summary>
        /// Gets the icon of the messages box.
        /// </summary>
        public MessageBoxImage Icon { get; private set; }
        /// <summary>
        /// Gets the default button of the messages box.
        /// </summary>
        public MessageBoxResult DefaultResult { get; private set; }

        /// <summary>
        /// Stores the prompt as given; ToXml maps these values onto the host's attribute vocabulary
        /// when the prompt is sent.
        /// </summary>
        public FdtUserDialogDocument(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            UserMessage = messageBoxText;
            Caption = caption;
            Button = button;
            Icon = icon;
            DefaultResult = defaultResult;
        }

        /// <summary>
        /// Checks the resultStatus and resultMessage attributes of the user message document.
        /// </summary>
        /// <param name="inputXml">The object of type string containing the attribute.</param>
        /// <returns>Returns the result from the users prompt reply as a MessageBoxResult.</returns>
        public static MessageBoxResult FromXml(string inputXml)
        {
            string error;
            MessageBoxResult result = MessageBoxResult.None;

            // The reader is created before the empty check, so a null inputXml reaches the
            // StringReader constructor before the check below runs.
            using (XmlTextReader reader = new XmlTextReader(new StringReader(inputXml)))
            {
                // No resolver, so external entities or DTDs referenced by the host's XML are never
                // fetched.
                reader.XmlResolver = null;

                if (string.IsNullOrEmpty(inputXml))
                {
                    error = "A null or empty string is received from frame.";
                }
                else
                {
                    // The document must start with an FDT element at depth 0 and an FDTUserMessage
                    // at depth 1; any mismatch leaves a non-null error and skips reading the
                    // result.
                    error = XmlReaderHelper.SearchForElement(reader, 0, "FDT");

                    if (error == null)
                    {
                        string rootElement = "FDTUserMessage";
                        error = XmlReaderHelper.SearchForElement(reader, 1, rootElement);

                        if (error == null)
                            result = ReadResult(reader);
                    }
                }
            }

            // All failures, including empty input, surface as XmlException only after the reader
            // is disposed.
            if (!string.IsNullOrEmpty(error))
            {
                throw new XmlException(error);
            }

            return result;
        }

        /// <summary>
        /// Reads resultStatus first; only "ok" (or an unrecognised status) ends the lookup there,
        /// other statuses fall through to resultMessage.
        /// </summary>
        private static MessageBoxResult ReadResult(XmlReader reader)
        {
            MessageBoxResult result = MessageBoxResult.None;

            string att = "resultStatus";
            string attVal = reader.GetAttribute(att);

            bool found = attVal != null;

            if (found)
            {
                // "ok" maps to Yes, while an unknown status value returns None without consulting
                // resultMessage.
                switch (attVal)
                {
                    case "notSupported":
                        found = false; // Use the resultMessage attribute
                        break;
                    // The No set here is returned when the fallthrough below finds no
                    // resultMessage.
                    case "denied":
                        result = MessageBoxResult.No;
                        found = false;
                        break;
                    case "systemResponse":
                        result = MessageBoxResult.None;
                        found = false;
                        break;
                    case "ok":
                        result = MessageBoxResult.Yes;
                        break;
                    default:
                        result = MessageBoxResult.None;
                        break;
                }
            }

            if (found)
                return result;

            // Reached when resultStatus is missing, notSupported, denied or systemResponse; a
            // missing resultMessage counts as OK, or as No after denied.
            att = "resultMessage";
            attVal = reader.GetAttribute(att);
            if (attVal == null)
            {
                return result == MessageBoxResult.No ? result : MessageBoxResult.OK;
            }
            switch (attVal)
            {
                case "buttonOk":
                    return MessageBoxResult.OK;
                case "buttonCancel":
                    return MessageBoxResult.Cancel;
                case "buttonYes":
                    return MessageBoxResult.Yes;
                case "buttonNo":
                    return MessageBoxResult.No;
                default:
                    return MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Creates the part in the xml document to be send back to the frame with the result the user prompt results in.
        /// </summary>
        /// <param name="userDialogDocument">The object of type string that has to be created.</param>
        /// <returns>The FDTUserMessage xml element.</returns>

        public static string ToXml(FdtUserDialogDocument userDialogDocument)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF-8 without BOM so the string decoded below starts directly with the XML
            // declaration.
            settings.Encoding = new UTF8Encoding(false);
            settings.ConformanceLevel = ConformanceLevel.Document;
            XmlWriter writer = XmlWriter.Create(stream, settings);

            writer.WriteStartDocument();
            writer.WriteStartElement("FDT", "x-schema:FDTUserMessageSchema.xml");
            writer.WriteAttributeString("xmlns", "fdt", null, "x-schema:FDTDataTypesSchema.xml");
            writer.WriteStartElement("FDTUserMessage");
            string messageType;
            switch (userDialogDocument.Icon)
            {
                // Asterisk shares its numeric value with Information, and Hand with Stop and
                // Error, so those aliases land in the same cases.
                case MessageBoxImage.None:
                case MessageBoxImage.Asterisk:
                    messageType = "messageInformation";
                    break;
                case MessageBoxImage.Hand:
                    messageType = "messageStop";
                    break;
                case MessageBoxImage.Question:
                    messageType = "messageQuestion";
                    break;
                case MessageBoxImage.Exclamation:
                    messageType = "messageExclamation";
                    break;
                default:
                    messageType = "messageInformation";
                    break;
            }
            writer.WriteAttributeString("messageType", messageType);
            string messageButton;
            switch (userDialogDocument.Button)
            {
                case MessageBoxButton.OK:
                    messageButton = "buttonsOk";
                    break;
                case MessageBoxButton.OKCancel:
                    messageButton = "buttonsOkCancel";
                    break;
                case MessageBoxButton.YesNo:
                    messageButton = "buttonsYesNo";
                    break;
                case MessageBoxButton.YesNoCancel:
                    messageButton = "buttonsYesNoCancel";
                    break;
                default:
                    messageButton = "buttonsOk";
                    break;
            }
            writer.WriteAttributeString("messageButtons", messageButton);
            string messageDefault;
            switch (userDialogDocument.DefaultResult)
            {
                case MessageBoxResult.Cancel:
                    messageDefault = "buttonCancel";
                    break;
                case MessageBoxResult.No:
                    messageDefault = "buttonNo";
                    break;
                case MessageBoxResult.OK:
                    messageDefault = "buttonOk";
                    break;
                case MessageBoxResult.Yes:
                    messageDefault = "buttonYes";
                    break;
                default:
                    messageDefault = "buttonOk";
                    break;
            }
            writer.WriteAttributeString("messageDefault", messageDefault);
            writer.WriteAttributeString("title", userDialogDocument.Caption);
            writer.WriteStartElement("TextLine");
            writer.WriteAttributeString("fdt", "string", null, userDialogDocument.UserMessage);
            writer.WriteEndElement(); // TextLine
            writer.WriteEndElement(); // FDTUserMessage
            writer.WriteEndElement(); // FDT
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();

            // Read the stream only after Close so all buffered output is included.
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
