namespace ZenbeFen.FdiDtm.FunctionManagement.Extensions
{
    using System;

    internal static class XmlTextExtensions
    {
        /// <summary>
        /// True for a string that begins (after leading white space) with an XML declaration ("&lt;?xml"), the
        /// form in which the device model delivers UID layouts; any other value, or null, gives false.
        /// </summary>
        public static bool StartWithXmlDeclarationElement(this object value)
        {
            return value is string text && text.TrimStart().StartsWith("<?xml", StringComparison.Ordinal);
        }
    }
}
