/*
 * Reads the mandatory operationPhase attribute of the FDT root and parses it case-insensitively
 * into an OperationState. On a missing element or attribute the result is Undefined and
 * parsingErrors holds the error text. Reader exceptions such as malformed XML are not caught and
 * reach the caller.
 */
using ZenbeFen.DtmAdapter.Core;
using System.IO;
using System.Xml;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    internal static class FdtOperationPhaseDocument
    {
        public static OperationState FromXml(string inputXml, out string parsingErrors)
        {
            OperationState cbState = OperationState.Undefined;
            using (XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(inputXml)))
            {
                xmlTextReader.XmlResolver = null;
                parsingErrors = XmlReaderHelper.SearchForElement(xmlTextReader, 0, "FDT");
                if (parsingErrors != null)
                    return cbState;

                string value = XmlReaderHelper.GetMandatoryValue(xmlTextReader, "FDT", "operationPhase", out parsingErrors);
                if (parsingErrors != null)
                    return cbState;

                // Enum parsing also accepts numeric strings. On failure the out value is reset to
                // the enum's default before the error text is set.
                if (!OperationState.TryParse(value, true, out cbState))
                    parsingErrors = "Undefined operation phase " + value;
            }

            return cbState;
        }        
    }
}
