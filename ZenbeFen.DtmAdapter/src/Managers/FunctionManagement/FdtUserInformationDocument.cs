/*
 * Parses an FDT document whose FDTUserInformation element must carry userName, userLevel and
 * projectName into an FdtUserInformation. The static FromXml returns null and an error text as
 * soon as any element or attribute is missing. The instance override calls it and stores both the
 * result and the error, so ParsingErrors on the FdtXmlDocument base reflects the last parse.
 */
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.FdtLayer;
using System.IO;
using System.Xml;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement
{
    internal sealed class FdtUserInformationDocument : FdtXmlDocument
    {
        public FdtUserInformation FdtUserInformation
        {
            get;
            private set;
        }

        /// <summary>
        /// Both properties are overwritten on every call, so a failed parse sets FdtUserInformation
        /// back to null even if an earlier call succeeded.
        /// </summary>
        public override void FromXml(string xmlText)
        {
            string parsingError;
            FdtUserInformation = FromXml(xmlText, out parsingError);
            ParsingErrors = parsingError;
        }
                
        /// <summary>
        /// Each step either returns the still-null result with the error from that step or goes on.
        /// Reader exceptions are not caught here.
        /// </summary>
        public static FdtUserInformation FromXml(string inputXml, out string parsingErrors)
        {
            FdtUserInformation ownFdtUserInformation = null;
            using (XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(inputXml)))
            {
                xmlTextReader.XmlResolver = null;
                parsingErrors = XmlReaderHelper.SearchForElement(xmlTextReader, 0, "FDT");
                if (parsingErrors != null)
                    return ownFdtUserInformation;

                parsingErrors = XmlReaderHelper.SearchForElement(xmlTextReader, 1, "FDTUserInformation");
                if (parsingErrors != null)
                    return ownFdtUserInformation;

                string name = "userName";
                string userName = XmlReaderHelper.GetMandatoryValue(xmlTextReader, "FDTUserInformation", name, out parsingErrors);
                if (parsingErrors != null)
                    return ownFdtUserInformation;
                            
                name = "userLevel";
                string userLevel = XmlReaderHelper.GetMandatoryValue(xmlTextReader, "FDTUserInformation", name, out parsingErrors);
                if (parsingErrors != null)
                    return ownFdtUserInformation;

                name = "projectName";
                string projectName = XmlReaderHelper.GetMandatoryValue(xmlTextReader, "FDTUserInformation", name, out parsingErrors);
                if (parsingErrors != null)
                    return ownFdtUserInformation;


                // The object is created only after all three mandatory values were read without
                // error.
                ownFdtUserInformation = new FdtUserInformation(userName, userLevel, projectName);
            }

            return ownFdtUserInformation;
        }
    }
}
