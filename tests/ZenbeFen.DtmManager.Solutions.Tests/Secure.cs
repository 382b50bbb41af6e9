/*
 * Copies each character of a string into a new SecureString for the calls that take passwords that
 * way.
 */
using System.Security;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    internal static class Secure
    {
        public static SecureString Text(string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
                secure.AppendChar(c);
            return secure;
        }
    }
}
