namespace ZenbeFen.FdiDtm.Common
{
    internal class DtmConfigurationReader
    {
        private bool VerifyDeviceTypeSignature(string deviceTypeLicenseInfo, string signature, string key)
        {
            bool valid = false;
            // The key from the XML replaces the 1024 bit default; the using block releases the
            // provider.
            using (var rsaProvider = new System.Security.Cryptography.RSACryptoServiceProvider(1024))
            {
                // read the public key to verify the decrypted string
                rsaProvider.FromXmlString(key);

                // compute the hash of the license encrypted and verify signature

                // 1. Decode the license data from Base64.
                byte[] signatureEncryptedBytes = System.Convert.FromBase64String(signature);

                // 2. Verify the signature over the license data UTF8 encoded.
                System.Security.Cryptography.SHA512Managed hash = new System.Security.Cryptography.SHA512Managed();
                // The signature covers the UTF-8 bytes of the info string exactly as given, so
                // trimming or re-encoding it first breaks verification.
                byte[] hashBytes = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(deviceTypeLicenseInfo));

                // Only a failed check returns false; bad Base64 or key XML throws instead.
                if (rsaProvider.VerifyHash(
                    hashBytes,
                    System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA512"),
                    signatureEncryptedBytes))
                {
                    valid = true;
                } 
            }

            return valid;
        }
    }
}
