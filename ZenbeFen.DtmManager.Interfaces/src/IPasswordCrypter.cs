/*
 * Converts between SecureString and string forms, and compares two SecureString values.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System.Security;

    public interface IPasswordCrypter
    {
        string Encrypt(SecureString data);

        SecureString Decrypt(string data);

        bool IsEqual(SecureString string1, SecureString string2);
    }
}
