/*
 * Row of the Document table, mapped by column name in GetDocuments and GetDeviceType.
 */
namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal sealed class DbDocument
    {
        public int idDocument { get; set; }
        public int idPackage { get; set; }
        public int idDocumentType { get; set; }
        public string DocumentGuid { get; set; }
        public string DocumentFilePath { get; set; }
        public int DocumentSource { get; set; }
    }
}
