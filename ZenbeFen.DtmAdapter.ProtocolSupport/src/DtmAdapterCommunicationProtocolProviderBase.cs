/*
 * Serves as the abstract base for protocol-specific providers. Subclasses supply schema names, a
 * namespace prefix and a device-identification writer, and this class uses them to build an FDT
 * 1.x device-identification XML string. The constructor records the protocol id of every given bus
 * category. Before FallbackConvertToFdt2ConnectResponseInternal is called, a subclass must assign
 * FdtCommunicationSchemaTransformer. That method parses a connect reply and, if parsing fails,
 * logs any communication error the frame carries and then throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using Fdt.Transformers;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Communication;
using Fdt;

namespace ZenbeFen.DtmAdapter.ProtocolSupport
{
    public abstract class DtmAdapterCommunicationProtocolProviderBase
    {
        #region snippet field-_SupportedProtocolsIdList
        /// <summary>
        /// Filled once in the constructor with one ProtocolId per bus category, in enumeration
        /// order; duplicate ids are kept because entries are added without checking.
        /// </summary>
        protected readonly List<Guid> _SupportedProtocolsIdList;
        #endregion

        public abstract string Fdt121ExampleXml { get; }
        /// <summary>
        /// BusCategory, DevIdSchema and Protocol are concatenated into namespace URIs and an
        /// attribute value by WriteDeviceIdentifications; for example, Protocol "X" yields the root
        /// namespace "x-schema:FDTXDeviceTypeIdentSchema.xml".
        /// </summary>
        protected abstract string BusCategory { get; }
        protected abstract string DevIdSchema { get; }
        protected abstract string Protocol { get; }
        /// <summary>
        /// Bound as a namespace prefix on the root element, so the prefixed attributes and RegExpr
        /// elements written by WriteDeviceIdentValue resolve to the protocol ident schema.
        /// </summary>
        protected abstract string IdentSchemaPrefix { get; }
        /// <summary>
        /// Invoked while DevId:DeviceIdentifications is the open element, so whatever it writes
        /// lands inside that element; attributes must come before any child element it starts.
        /// </summary>
        protected abstract void WriteDeviceIdentification(XmlWriter writer,
            DeviceIdentInfo deviceIdentInfo);

        protected DtmAdapterCommunicationProtocolProviderBase(
           IEnumerable<Fdt.BusCategory> busCategories,
           IDtmLogger logger)
        {
            // Null and empty collections are both rejected with ArgumentException, so the protocol
            // id list always has at least one entry.
            if (busCategories == null)
            {
                throw new ArgumentException("Expected not null", "busCategories");
            }
            if (!busCategories.Any())
            {
                throw new ArgumentException("Expected at least one element in collection", "busCategories");
            }

            this.Logger = logger;
            this._SupportedProtocolsIdList = new List<Guid>();
            foreach (var busDescriptor in busCategories)
            {
                this._SupportedProtocolsIdList.Add(busDescriptor.ProtocolId);
            }
        }

        protected IDtmLogger Logger { get; private set; }

        /// <summary>
        /// Has no default value; a subclass must assign it before the connect-response fallback
        /// runs, since both parsing attempts go through it.
        /// </summary>
        protected FdtCommunicationSchemaTransformer FdtCommunicationSchemaTransformer
        {
            get;
            set;
        }

        protected DtmParameterSchemaTransformer DtmParameterSchemaTransformer
        {
            get;
            set;
        }

        #region snippet method-WriteDeviceIdentifications
        /// <summary>
        /// Writes a two-level wrapper, the FDT root followed by DevId:DeviceIdentifications with
        /// its fdt:busCategory attribute, around the subclass's content. The prefixes fdt, ident,
        /// DevId and IdentSchemaPrefix are declared on the root so that every nested element can
        /// use them.
        /// </summary>
        private void WriteDeviceIdentifications(XmlWriter writer, DeviceIdentInfo deviceIdentInfo)
        {
            writer.WriteStartElement("FDT", "x-schema:FDT" + Protocol + "DeviceTypeIdentSchema.xml");
            writer.WriteAttributeString("xmlns", "fdt", null, "x-schema:FDTDataTypesSchema.xml");
            writer.WriteAttributeString("xmlns", "ident", null, "x-schema:DTMIdentSchema.xml");
            writer.WriteAttributeString("xmlns", this.IdentSchemaPrefix, null, "x-schema:FDT" + Protocol + "IdentSchema.xml");
            writer.WriteAttributeString("xmlns", "DevId", null, "x-schema:" + DevIdSchema);
            writer.WriteStartElement("DevId", "DeviceIdentifications", null);
            writer.WriteAttributeString("fdt", "busCategory", null, BusCategory);

            this.WriteDeviceIdentification(writer, deviceIdentInfo);

            // Closes DeviceIdentifications first and FDT second, mirroring the order in which they
            // were opened.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Writes the whole document into an in-memory UTF-8 buffer and decodes the bytes back into
        /// a string, so the result includes the XML declaration.
        /// </summary>
        public string BuildFdt1DeviceIdentificiationInformation(
            Fdt.Dtm.DeviceIdentInfo deviceIdentInfo)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlWriterSettings settings =
                   new XmlWriterSettings
                   {
                       Encoding = new UTF8Encoding(false),
                       ConformanceLevel = ConformanceLevel.Document,
                   };

                using (XmlWriter writer =
                    XmlWriter.Create(memoryStream, settings))
                {
                    writer.WriteStartDocument();

                    WriteDeviceIdentifications(writer, deviceIdentInfo);

                    writer.WriteEndDocument();

                    // Flushing and closing push all buffered output into memoryStream before its
                    // bytes are copied out by ToArray.
                    writer.Flush();

                    writer.Close();
                }

                return Encoding.UTF8.GetString(
                    memoryStream.ToArray());
            }
        }

        #region snippet method-FallbackConvertToFdt2ConnectResponseInternal
        /// <summary>
        /// Returns normally only when the frame parses as a ConnectResponse. Every other path ends
        /// in an exception, and both thrown exceptions wrap the original ConnectResponse parse
        /// exception rather than the secondary one.
        /// </summary>
        protected ConnectResponse FallbackConvertToFdt2ConnectResponseInternal(
            string fieldbusFrame)
        {
            try
            {
                return this.FdtCommunicationSchemaTransformer
                    .CreateConnectResponseFromXml(fieldbusFrame);
            }
            catch (Exception ex)
            {
                this.Logger.LogError(this, ex, "Error parsing ConnectResponse. Try parse as CommunicationError ...");

                CommunicationError communicationError = null;
                // The second parse is used only to log diagnostics. If it also fails, a combined
                // message is thrown at once and the error chain is not walked.
                try
                {
                    communicationError = this.FdtCommunicationSchemaTransformer.CreateCommunicationErrorFromXml(fieldbusFrame);
                }
                catch (Exception exErr)
                {
                    this.Logger.LogError(this, exErr, "Error parsing connectResponse also as CommunicationError");
                    throw new Exception("Error parsing ConnectResponse (also as CommunicationError)", ex);
                }

                // A null result from CreateCommunicationErrorFromXml skips the logging, but the
                // method still reaches the final throw.
                if (communicationError != null)
                {
                    string errorCode = communicationError.ErrorCode;
                    string errorDescriptor = communicationError.ErrorDescriptor;
                    this.Logger.LogError(this,
                        "CommunicationError: ErrorCode '{0}', ErrorDescriptor '{1}'",
                            errorCode, errorDescriptor);

                    CommunicationError innerError = communicationError.InnerError;
                    // Logs the nested errors from the outermost down, ending when an InnerError is
                    // null; a chain of three nested errors produces three InnerError log lines
                    // after the top-level one.
                    while (innerError != null)
                    {
                        errorCode = innerError.ErrorCode;
                        errorDescriptor = innerError.ErrorDescriptor;
                        this.Logger.LogError(this,
                            "InnerError: ErrorCode '{0}', ErrorDescriptor '{1}'",
                            errorCode, errorDescriptor);

                        innerError = innerError.InnerError;
                    }
                }

                // Thrown even when the frame was a valid CommunicationError, so callers always
                // receive an exception instead of a ConnectResponse on this path.
                throw new Exception("Error parsing ConnectResponse", ex);
            }
        }
        #endregion

        #region snippet method-WriteDeviceIdentValue
        /// <summary>
        /// A null deviceIdentValue writes nothing. Otherwise the Value is written as a prefixed
        /// attribute on the currently open element, followed by one RegExpr child per regular
        /// expression. The attribute has to come first because XmlWriter cannot add attributes
        /// after a child element has started.
        /// </summary>
        protected void WriteDeviceIdentValue<T>(XmlWriter writer, string attributeName,
            DeviceIdentValue<T> deviceIdentValue)
            where T : class
        {
            if (deviceIdentValue == null)
            {
                return;
            }

            if (deviceIdentValue.Value != null)
            {
                writer.WriteAttributeString(this.IdentSchemaPrefix, attributeName, null,
                    deviceIdentValue.Value.ToString());
            }      

            if (deviceIdentValue.RegularExpressions == null)
            {
                return;
            }

            // RegularExpressions must actually be a List<RegularExpression>; any other collection
            // type makes this cast throw InvalidCastException.
            foreach (Fdt.Dtm.RegularExpression regularExpression in (List<Fdt.Dtm.RegularExpression>)deviceIdentValue.RegularExpressions)
            {
                writer.WriteStartElement(this.IdentSchemaPrefix, "RegExpr", null);
                // Written without a prefix, so match is in no namespace, unlike the prefixed value
                // attribute.
                writer.WriteAttributeString("match", regularExpression.Text);
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
