using System.Security;
using ZenbeFen.FdiDtm.Common.Constants;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.Solutions.Cryptos
{
    /// <summary>
    /// Encrypts the passwords kept in the Option table with the project key, the way the DTM reads them back.
    /// </summary>
    public class DefaultCrypter : IPasswordCrypter
    {
        public string Encrypt(SecureString data)
        {
            return data.Encrypt(DatabaseConstants.Options.CK);
        }

        public SecureString Decrypt(string data)
        {
            return data.Decrypt(DatabaseConstants.Options.CK);
        }

        public bool IsEqual(SecureString string1, SecureString string2)
        {
            return string1.IsEqual(string2);
        }
    }
}
