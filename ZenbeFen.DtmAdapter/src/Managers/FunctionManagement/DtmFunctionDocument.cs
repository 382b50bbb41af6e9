/*
 * Turns the UI functions of a FunctionInfo into an FDT Functions XML document. A null or empty
 * item list returns the fixed EmptyXmlDocument. Otherwise each UiFunction in the list is written
 * as a StandardFunction element when it has an application id, or as a plain Function element when
 * it does not. Both kinds get a printable flag that depends on whether ReportInfo holds a report
 * for that function id.
 */
using System.IO;
using System.Linq;
using System.Xml;
using ZenbeFen.DtmAdapter.Extensions;
using ZenbeFen.FdiDtm.ReportManagement.Extensions;
using Fdt;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Reporting;

// ReSharper disable once CheckNamespace
namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    internal static class DtmFunctionDocument
    {
        /// <summary>
        /// Has the same root, namespaces and empty Functions element that ToXml writes, just
        /// without function children.
        /// </summary>
        public static readonly string EmptyXmlDocument = @"<?xml version='1.0' ?><FDT xmlns='x-schema:DTMFunctionsSchema.xml' xmlns:fdt='x-schema:FDTDataTypesSchema.xml' xmlns:appId='x-schema:FDTApplicationIdSchema.xml' ><Functions label='Functions' fdt:name='' help=''/></FDT>";

        public static string ToXml(FunctionInfo functionInfo, string iconFilePath, OperationState operationState = OperationState.Undefined, ReportInfo reportInfo = null)
        {
            // A null functionInfo or null FunctionItems is treated like an empty list, so both
            // return EmptyXmlDocument.
            FdtList<FunctionItem> functionItems = functionInfo?.FunctionItems ?? new FdtList<FunctionItem>();

            // This check counts every FunctionItem kind. A list that holds items but no UiFunction
            // therefore gets the generated document with an empty Functions element, not
            // EmptyXmlDocument.
            if (!functionItems.Any())
                return EmptyXmlDocument;

            MemoryStream memoryStream = new MemoryStream();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new System.Text.UTF8Encoding(false); // doing explicit with false, because that seems to be the intention.
            settings.ConformanceLevel = ConformanceLevel.Document;
            var xmlWriter = XmlWriter.Create(memoryStream, settings);
            {
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("FDT", "x-schema:DTMFunctionsSchema.xml");
                xmlWriter.WriteAttributeString("xmlns", "fdt", null, "x-schema:FDTDataTypesSchema.xml");
                xmlWriter.WriteAttributeString("xmlns", "appId", null, "x-schema:FDTApplicationIdSchema.xml");
                xmlWriter.WriteStartElement("Functions");
                xmlWriter.WriteAttributeString("label", "Functions");
                xmlWriter.WriteAttributeString("fdt", "name", null, "");
                xmlWriter.WriteAttributeString("help", "");

                // OfType skips items that are not UiFunction, and the array snapshot keeps the
                // loop independent of later changes to the list.
                foreach (UiFunction uiFunction in functionItems.OfType<UiFunction>().ToArray())
                {
                    if (IsUiStandardFunction(uiFunction))
                        WriteUiStandardFunction(uiFunction, xmlWriter, iconFilePath, reportInfo);
                    else
                        WriteNotUiStandardFunction(uiFunction, xmlWriter, reportInfo);
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();

                xmlWriter.Flush();
                xmlWriter.Close();
            }
            return System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        /// <summary>
        /// Having any non-null ApplicationId is the only test that decides between the
        /// StandardFunction and Function element forms.
        /// </summary>
        private static bool IsUiStandardFunction(UiFunction uiFunction)
        {
            return uiFunction.ApplicationId != null;
        }

        private static bool IsPrintable(UiFunction uiFunction, ReportInfo reportInfo)
        {
            // All three conditions must hold. For example, an enabled function 5 with report info
            // containing report id 5 is printable; the same function disabled, or with reportInfo
            // null, is not.
            return reportInfo != null && reportInfo.ContainsReportId(uiFunction.FunctionId) && uiFunction.Enabled;
        }

        /// <summary>
        /// Writes the StandardFunction form: name, help and id attributes, printable and resizable
        /// flags, an Icon child carrying the shared iconFilePath, a Status child and an
        /// appId:ApplicationId child. The checked, toggle and separator flags are always false, and
        /// enabled and hidden come from the function.
        /// </summary>
        private static void WriteUiStandardFunction(UiFunction uiFunction, XmlWriter writer, string iconFilePath, ReportInfo reportInfo)
        {
            writer.WriteStartElement("StandardFunction");
            writer.WriteAttributeString("fdt", "name", null, uiFunction.Label);
            writer.WriteAttributeString("help", uiFunction.Descriptor);
            writer.WriteAttributeString("functionId", uiFunction.FunctionId.ToString());
            writer.WriteAttributeBoolean("printableStandardFunction", IsPrintable(uiFunction, reportInfo));
            writer.WriteAttributeBoolean("resizableStandardFunction", true);
            writer.WriteStartElement("Icon");
            writer.WriteAttributeString("path", iconFilePath);
            writer.WriteEndElement();
            writer.WriteStartElement("Status");
            writer.WriteAttributeBoolean("checked", false);
            writer.WriteAttributeBoolean("enabled", uiFunction.Enabled);
            writer.WriteAttributeBoolean("toggle", false);
            writer.WriteAttributeBoolean("hidden", uiFunction.Hidden);
            writer.WriteAttributeBoolean("separator", false);
            writer.WriteEndElement();
            writer.WriteStartElement("appId", "ApplicationId", null);
            // Here the id comes from the GetApplicationId extension, not from ToFdt1ApplicationId.
            writer.WriteAttributeString("applicationId", uiFunction.GetApplicationId());
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the Function form. The label goes into both label and fdt:name, hasGUI and
        /// resizable are always true, and there is no Icon or ApplicationId child. The Status child
        /// has the same fixed flags as the standard form.
        /// </summary>
        private static void WriteNotUiStandardFunction(UiFunction uiFunction, XmlWriter writer, ReportInfo reportInfo)
        {
            writer.WriteStartElement("Function");
            writer.WriteAttributeString("label", uiFunction.Label);
            writer.WriteAttributeString("fdt", "name", null, uiFunction.Label);
            writer.WriteAttributeString("help", uiFunction.Descriptor);
            writer.WriteAttributeString("functionId", uiFunction.FunctionId.ToString());
            writer.WriteAttributeBoolean("hasGUI", true);
            writer.WriteAttributeBoolean("printable", IsPrintable(uiFunction, reportInfo));
            writer.WriteAttributeBoolean("resizable", true);
            writer.WriteStartElement("Status");
            writer.WriteAttributeBoolean("checked", false);
            writer.WriteAttributeBoolean("enabled", uiFunction.Enabled);
            writer.WriteAttributeBoolean("toggle", false);
            writer.WriteAttributeBoolean("hidden", uiFunction.Hidden);
            writer.WriteAttributeBoolean("separator", false);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }        
    }
}
