/*
 * Checks the digital signatures of the Open Packaging Conventions file at the path given as the
 * item. Validate follows each origin relationship to its signature parts and verifies each part's
 * XML with XadesSignedXml under a mask built by the constructor. It then checks the signer's
 * certificate chain and records the outcomes in the public flags. The packaging API must also
 * verify at least one signature, and the flags decide which conflicts Result gets.
 */
using System;
using System.IO.Packaging;
using System.Xml;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Interfaces;
using Microsoft.Xades;
using CriticalConflict = ZenbeFen.DtmManager.Interfaces.CriticalConflict;

namespace ZenbeFen.DtmManager.Infrastructure.Validators
{
    public class SignatureValidator : BaseValidator<string>
    {
        public const string OriginRelationshipType =
            @"http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";

        public const string SignatureRelationshipType =
            @"http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";

        private readonly ILoggerFacade _LoggerFacade;

        /// <summary>
        /// Holds the signature XML that VerifyPackageSignature loaded last. VerifyCertificate reads
        /// it and is reached only once SignResult is true, which that load sets.
        /// </summary>
        private XadesSignedXml _XadesSignedXml;

        private XadesCheckSignatureMasks _XadesValidationMask;

        /// <summary>
        /// These flags are set during Validate and never reset, so a second Validate call on the
        /// same instance starts from the first call's values.
        /// </summary>
        public bool SignResult { get; private set; }
        public bool CertResult { get; private set; }
        public bool CertUnknownStatus { get; private set; }
        public bool CertUntrustedRoot { get; private set; }
        public bool CertNotExist { get; private set; }

        public SignatureValidator(string item, ILoggerFacade loggerFacade) : base(item)
        {
            _LoggerFacade = loggerFacade;
            ComposeValidationMask();
        }

        private void ComposeValidationMask()
        {
            // Starts with all 24 low bits set, then clears the bit with value 2, so every check
            // those bits select runs except that one.
            _XadesValidationMask = (XadesCheckSignatureMasks) (0xFFFFFFL);
            _XadesValidationMask &= ~(XadesCheckSignatureMasks) 0x2;
        }

        public override void Validate()
        {
            // Counts signature parts that could be opened, whatever their result; a count of zero
            // is reported as an invalid signature.
            var foundSig = 0;
            using (var package = Package.Open(Item, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                foreach (PackageRelationship relationshipToPart in
                    package.GetRelationshipsByType(OriginRelationshipType))
                {
                    // Relationship targets are relative to their source part, so they are resolved
                    // to an absolute part URI before lookup.
                    Uri originUri = PackUriHelper.ResolvePartUri(relationshipToPart.SourceUri,
                        relationshipToPart.TargetUri);
                    PackagePart originPart;
                    if (TryGetPart(package, originUri, out originPart))
                    {
                        foreach (var signaturePartResult in
                            originPart.GetRelationshipsByType(SignatureRelationshipType))
                        {
                            Uri sigPartUri = PackUriHelper.ResolvePartUri(signaturePartResult.SourceUri,
                                signaturePartResult.TargetUri);
                            PackagePart sigPart;
                            if (TryGetPart(package, sigPartUri, out sigPart))
                            {
                                foundSig++;
                                // Only cryptographic failures are turned into an invalid
                                // signature; other exceptions leave Validate.
                                try
                                {
                                    VerifyPackageSignature(sigPart);
                                }
                                catch (System.Security.Cryptography.CryptographicException ex)
                                {
                                    _LoggerFacade.Warn("Exception when trying to validate package signature.", ex);
                                    SignResult = false;
                                }
                                if (SignResult)
                                {
                                    try
                                    {
                                        VerifyCertificate();
                                    }
                                    catch (System.Security.Cryptography.CryptographicException ex)
                                    {
                                        _LoggerFacade.Warn("Exception when trying to verify package certificate.", ex);
                                        CertResult = false;
                                    }

                                    // Ends this origin's signature list at the first fully
                                    // accepted signature. Other origin relationships are still
                                    // visited and can overwrite the flags.
                                    if (CertResult)
                                        break;
                                }
                            }
                        }
                    }
                }
                // SignResult stays true only if the packaging API also verifies at least one
                // signature in the package.
                if (SignResult)
                {
                    var allOk = false;
                    var signatureManager = new PackageDigitalSignatureManager(package);
                    foreach (var candSignature in signatureManager.Signatures)
                    {
                        if (candSignature.Verify() == VerifyResult.Success)
                        {
                            allOk = true;
                            break;
                        }
                    }
                    if (!allOk)
                        SignResult = false;
                }
            }

            if (!SignResult || foundSig == 0)
            {
                Result.Add(new CriticalConflict("Invalid signature"));
            }

            // An unknown revocation status replaces the generic certificate conflict, and an
            // untrusted root leaves CertResult true and adds nothing. A package with no signature
            // part leaves CertResult false and so gets both the signature and the certificate
            // conflicts.
            if (CertUnknownStatus && !CertResult)
            {
                Result.Add(new CriticalConflict("Unknown revocation status"));
            }
            else if (!CertResult)
            {
                Result.Add(new CriticalConflict("Invalid certificate"));
            }
        }

        private void VerifyPackageSignature(PackagePart part)
        {
            // A null resolver keeps external references in the XML from being fetched. Whitespace
            // is preserved because it is part of the signed content.
            var doc = new XmlDocument {PreserveWhitespace = true, XmlResolver = null};

            using (var stream = part.GetStream())
            {
                // An empty part returns before SignResult is set, so the flag keeps the value an
                // earlier part left.
                if (stream.Length <= 0) return;
                doc.Load(stream);
            }
            _XadesSignedXml = new XadesSignedXml(doc);
            // The plain name matches only unprefixed elements; the namespace lookup also finds
            // prefixed ones such as ds:Signature. Only the first match is loaded.
            XmlNodeList nodeList = doc.GetElementsByTagName("Signature");
            if (nodeList.Count == 0)
                nodeList = doc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#");
            _XadesSignedXml.LoadXml((XmlElement) nodeList[0]);
            SignResult = _XadesSignedXml.XadesCheckSignature(_XadesValidationMask);
        }

        /// <summary>
        ///     Attempts to open the specified part
        ///     without risking exceptions.
        /// </summary>
        /// <param name="package">the package.</param>
        /// <param name="uri">the uri of the part to get.</param>
        /// <param name="part">the output part; null if none exists.</param>
        /// <returns>true if the part was opened; false otherwise.</returns>
        private bool TryGetPart(Package package, Uri uri, out PackagePart part)
        {
            // GetPart throws InvalidOperationException for a part that is absent from the package,
            // and only that exception maps to false.
            try
            {
                part = package.GetPart(uri);
            }
            catch (System.InvalidOperationException)
            {
                part = null;
                return false;
            }
            return true;
        }

        private void VerifyCertificate()
        {
            var signatureElement = _XadesSignedXml.KeyInfo.GetXml();
            var nsmgr = new XmlNamespaceManager(signatureElement.OwnerDocument.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("xsd", "http://uri.etsi.org/01903/v1.1.1#");

            var x509Data = new System.Security.Cryptography.Xml.KeyInfoX509Data();
            // Only the first X509Data element under KeyInfo is read, and only its first
            // certificate is checked.
            var x509DataElement = (XmlElement) signatureElement.SelectSingleNode("ds:X509Data", nsmgr);
            x509Data.LoadXml(x509DataElement);
            if (x509Data.Certificates.Count <= 0)
            {
                CertNotExist = true;
                CertResult = false;
                return;
            }

            var status =
                PackageDigitalSignatureManager.VerifyCertificate(x509Data.Certificates[0] as
                    System.Security.Cryptography.X509Certificates.X509Certificate2);
            // A revocation status that could not be determined, online or offline, is tested
            // first, so it wins even when other flags are also set.
            if (status.HasFlag(System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown) ||
                status.HasFlag(System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.OfflineRevocation))
            {
                CertUnknownStatus = true;
                CertResult = false;
                return;
            }

            // The status is a flag set, so only a chain with exactly no error, or exactly an
            // untrusted root, is accepted; e.g. UntrustedRoot together with NotTimeValid falls
            // through to failure.
            if (status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NoError)
            {
                CertResult = true;
                return;
            }

            if (status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.UntrustedRoot)
            {
                CertUntrustedRoot = true;
                CertResult = true;
                return;
            }
            CertResult = false;
        }
    }
}
