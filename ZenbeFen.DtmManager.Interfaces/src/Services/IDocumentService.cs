/*
 * Collects the documents of a package, taking the Package table row itself rather than a transfer
 * object.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;

    public interface IDocumentService
    {
        ICollection<DocumentObject> GetDocuments(Package.Columns package);
    }
}
