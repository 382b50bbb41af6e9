using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Writes a device-type licence file (.idtml) in the file's layout: the first line is the signature, the rest the
    /// Base64 licence XML. No key signs it, so the signature check refuses it.
    /// </summary>
    internal static class LicenseFile
    {
        public static string Write(string path, XElement license)
        {
            var content = Convert.ToBase64String(Encoding.UTF8.GetBytes(license.ToString()));
            File.WriteAllText(path, Convert.ToBase64String(Encoding.UTF8.GetBytes("unsigned")) + "\n" + content);
            return path;
        }
    }
}
