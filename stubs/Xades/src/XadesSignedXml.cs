// Stands in for Microsoft.Xades.XadesSignedXml and XadesCheckSignatureMasks (XAdES sample library, not served on
// NuGet). Only what 006 SignatureValidator calls: load a signature, check it, read its KeyInfo.
using System;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Microsoft.Xades
{
    /// <summary>
    /// Which checks XadesCheckSignature runs. The stand-in checks the XML signature itself (the signed references
    /// and the signature value against the key in KeyInfo); it reads no XAdES qualifying properties.
    /// </summary>
    [Flags]
    public enum XadesCheckSignatureMasks : ulong
    {
        CheckXmldsigSignature = 0x1
    }

    public class XadesSignedXml : SignedXml
    {
        public XadesSignedXml(XmlDocument document) : base(document)
        {
        }

        /// <summary>
        /// True when the mask asks for the XML signature check and the signature verifies with the key it carries.
        /// </summary>
        public bool XadesCheckSignature(XadesCheckSignatureMasks mask)
        {
            if ((mask & XadesCheckSignatureMasks.CheckXmldsigSignature) == 0)
                return true;
            return CheckSignature();
        }
    }
}
