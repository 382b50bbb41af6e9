/*
 * Holds the function id, optional operation phase and optional application id of an FDT function
 * call, together with any parsing error. One constructor parses an incoming FDTFunctionCall XML
 * string and records failures instead of throwing. The other two build the values directly from
 * numbers or from a UiFunction. ToXml writes the values back as FDT function call XML, and all
 * fields are readonly once construction ends.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.Extensions;
using Fdt.Dtm.Functions;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    internal sealed class DtmFunctionCallDocument
    {
        public DtmFunctionCallDocument(string functionCall)
        {
            _FunctionCall  = functionCall;
            // The parse result goes straight into the readonly fields through the out arguments,
            // so on failure they keep whatever TryParseXml had set so far. For example, FunctionId
            // stays -1 when the document fails before the functionId attribute is read.
            _HasParsingError = !TryParseXml(functionCall, out _FunctionId, out _OperationPhase, out _ApplicationId, out _ParsingError);
        }

        /// <summary>
        /// Built objects never went through parsing, so FunctionCall and ParsingError are null and
        /// HasParsingError is false.
        /// </summary>
        public DtmFunctionCallDocument(int functionId, string applicationId = null, string operationPhase = null)
        {
            _FunctionId = functionId;
            _ApplicationId = applicationId;
            _OperationPhase = operationPhase;
            _FunctionCall = null;
            _ParsingError = null;
            _HasParsingError = false;
        }

        public DtmFunctionCallDocument(UiFunction uiFunction, string operationPhase = null)
        {
            _FunctionId = uiFunction.FunctionId;
            // The application id is converted with the ToFdt1ApplicationId extension, so
            // ApplicationId here is that converted string and not the raw UiFunction value.
            _ApplicationId = uiFunction.ApplicationId.ToFdt1ApplicationId();
            _OperationPhase = operationPhase;
            _FunctionCall = null;
            _ParsingError = null;
            _HasParsingError = false;
        }

        public int FunctionId
        {
            get { return _FunctionId; }
        }

        public string ApplicationId
        {
            get { return _ApplicationId; }
        }

        public string OperationPhase
        {
            get { return _OperationPhase; }
        }

        public string FunctionCall
        {
            get { return _FunctionCall; }
        }

        public string ParsingError
        {
            get { return _ParsingError; }
        }

        public bool HasParsingError
        {
            get { return _HasParsingError; }
        }

        /// <summary>
        /// Walks a forward-only reader in a fixed order: the FDT element at depth 0,
        /// FDTFunctionCall at depth 1, then its prefixed func:functionId and ops:operationPhase
        /// attributes, and finally an optional appId:ApplicationId child at depth 2.
        /// SearchForElement returns null when it finds the element and an error text otherwise. Any
        /// exception from the reader becomes the error message.
        /// </summary>
        private bool TryParseXml(string inputXml, out int functionId, out string operationPhase, out string applicationId, out string parsingError)
        {
            // These defaults make sure every out value is set on each early return.
            functionId = -1;
            operationPhase = null;
            applicationId = null;
            try
            {
                using (XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(inputXml)))
                {
                    // With no resolver, the reader does not fetch external DTDs or entities named
                    // in the input.
                    xmlTextReader.XmlResolver = null;
                    parsingError = XmlReaderHelper.SearchForElement(xmlTextReader, 0, "FDT");
                    if (parsingError != null)
                        return false;

                    string name = "FDTFunctionCall";
                    parsingError = XmlReaderHelper.SearchForElement(xmlTextReader, 1, name);
                    if (parsingError != null)
                        return false;

                    name = "func:functionId";
                    string functionIdString = xmlTextReader.GetAttribute(name);
                    if (functionIdString == null)
                        return false;

                    // For example, "12" gives 12, while "abc" or a value beyond the Int32 range
                    // gives the conversion error text below.
                    if (!Int32.TryParse(functionIdString, out functionId))
                    {
                        parsingError = string.Format("Unable to convert value of functionId '{0}' to Int32", functionIdString);
                        return false;
                    }

                    name = "ops:operationPhase";
                    // GetAttribute returns null when the attribute is absent, so a call without a
                    // phase still parses and OperationPhase stays null.
                    operationPhase = xmlTextReader.GetAttribute(name);

                    name = "appId:ApplicationId";
                    // The application id element is optional. Only when the search finds it does
                    // its applicationId attribute become mandatory. If the search fails,
                    // applicationId stays null and parsing still succeeds, because the search's
                    // error text is discarded here.
                    if (XmlReaderHelper.SearchForElement(xmlTextReader, 2, name) == null)
                    {
                        applicationId = XmlReaderHelper.GetMandatoryValue(xmlTextReader, name, "applicationId", out parsingError);
                        if (parsingError != null)
                            return false;
                    }                                        
                }
            }
            catch (Exception exception)
            {
                // Malformed XML and other reader failures end up here, so the constructor never
                // throws for bad input text.
                parsingError = exception.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the FDT root in the function call schema namespace and declares the func, appId
        /// and ops prefixes on it. The prefixed attributes and elements below then resolve to those
        /// declarations. A null phase omits ops:operationPhase, but an empty one is still written,
        /// while a null or empty application id omits the whole appId:ApplicationId element.
        /// </summary>
        public string ToXml()
        {
            MemoryStream memoryStream = new MemoryStream();

            XmlWriterSettings settings = new XmlWriterSettings();
            // Without a byte order mark, the decoded string at the end does not begin with a
            // U+FEFF character ahead of the XML declaration.
            settings.Encoding = new UTF8Encoding(false); // doing explicit with false, because that seems to be the intention.
            settings.ConformanceLevel = ConformanceLevel.Document;
            var xmlWriter = XmlWriter.Create(memoryStream, settings);
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("FDT", "x-schema:DTMFunctionCallSchema.xml");
                xmlWriter.WriteAttributeString("xmlns", "func", null, "x-schema:DTMFunctionsSchema.xml");
                xmlWriter.WriteAttributeString("xmlns", "appId", null, "x-schema:FDTApplicationIdSchema.xml");
                xmlWriter.WriteAttributeString("xmlns", "ops", null, "x-schema:FDTOperationPhaseSchema.xml");
                xmlWriter.WriteStartElement("FDTFunctionCall");
                xmlWriter.WriteAttributeString("func", "functionId", null, _FunctionId.ToString());
                if (_OperationPhase != null)
                {
                    xmlWriter.WriteAttributeString("ops", "operationPhase", null, _OperationPhase);
                }
                if (!String.IsNullOrEmpty(_ApplicationId))
                {
                    xmlWriter.WriteStartElement("appId", "ApplicationId", null);
                    xmlWriter.WriteAttributeString("applicationId", _ApplicationId);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();

                // The writer buffers output, so it must be flushed and closed before the stream
                // bytes are read below; otherwise the returned text could be cut short.
                xmlWriter.Flush();
                xmlWriter.Close();
            }            

            return Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        /// <summary>
        /// These fields are assigned only in the constructors, some of them through TryParseXml's
        /// out arguments.
        /// </summary>
        private readonly int _FunctionId;
        private readonly string _ApplicationId;
        private readonly string _OperationPhase;
        private readonly string _FunctionCall;
        private readonly string _ParsingError;
        private readonly bool _HasParsingError;
    }
}
