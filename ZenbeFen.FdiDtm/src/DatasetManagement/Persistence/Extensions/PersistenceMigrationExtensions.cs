/*
 * Exposes each step of PersistenceMigration.V1 as a string extension: the XML text goes in and the
 * changed XML text comes out. This lets the dataset manager chain the steps in one expression. The
 * wrappers add no logic of their own, so the caller fixes the order of the steps.
 */
namespace ZenbeFen.FdiDtm.DatasetManagement.Persistence.Extensions
{
    /// <summary>The steps of PersistenceMigration.V1 in the form the dataset manager calls them (on the XML text).</summary>
    internal static class PersistenceMigrationExtensions
    {
        public static string ChangeXmlNamespace(this string xml) => PersistenceMigration.V1.ChangeXmlNamespace(xml);

        public static string ChangeXmlElementArrayOfUserSettingPersistence(this string xml) => PersistenceMigration.V1.ChangeXmlElementArrayOfUserSettingPersistence(xml);

        public static string ChangeXmlElementArrayOfDeviceParameterPersistence(this string xml) => PersistenceMigration.V1.ChangeXmlElementArrayOfDeviceParameterPersistence(xml);

        /// <summary>
        /// Data and DataType have separate order steps, so a caller can apply one without the
        /// other.
        /// </summary>
        public static string ChangeDataXmlElementOrderOfDeviceParameterPersistence(this string xml) => PersistenceMigration.V1.ChangeDataXmlElementOrderOfDeviceParameterPersistence(xml);

        public static string ChangeDataTypeXmlElementOrderOfDeviceParameterPersistence(this string xml) => PersistenceMigration.V1.ChangeDataTypeXmlElementOrderOfDeviceParameterPersistence(xml);
    }
}
