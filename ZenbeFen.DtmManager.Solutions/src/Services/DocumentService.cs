using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.MappingProviders;
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    /// <summary>
    /// Implementation of <see cref="IDocumentService"/>
    /// </summary>
    /// <seealso cref="IDocumentService" />
    public class DocumentService : IDocumentService
    {
        /// <summary>
        /// The data access service instance.
        /// </summary>
        private readonly IDataAccessService _DataAccessService;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentService"/> class.
        /// </summary>
        /// <param name="dataAccessService">The data access service.</param>
        public DocumentService(IDataAccessService dataAccessService)
        {
            _DataAccessService = dataAccessService;
        }

        /// <summary>
        /// Gets the documents of the specified package.
        /// </summary>
        /// <param name="package">The DB package object.</param>
        /// <returns></returns>
        public ICollection<Interfaces.TransferObjects.DocumentObject> GetDocuments(Package.Columns package)
        {
            // Documents are matched by package id only, so every device type in the same package
            // gets the same document list.
            var rawDocuments = _DataAccessService.DataBaseFacade.DocumentRepository
                                .Find(x => x.idPackage == package.idPackage);

            return CreateDocumentObjects(rawDocuments);
        }

        /// <summary>
        /// Creates the document objects.
        /// </summary>
        /// <param name="documents">The raw documents.</param>
        /// <returns></returns>
        private ICollection<Interfaces.TransferObjects.DocumentObject> CreateDocumentObjects(IEnumerable<Document.Columns> documents)
        {
            // An empty list is returned when the package has no documents, never null.
            List<Interfaces.TransferObjects.DocumentObject> result = new List<Interfaces.TransferObjects.DocumentObject>();

            foreach (Document.Columns document in documents)
            {
                Interfaces.TransferObjects.DocumentObject documentObject = CreateDocumentObject(document);
                result.Add(documentObject);
            }

            return result;
        }

        /// <summary>
        /// Creates the document object.
        /// </summary>
        /// <param name="document">The raw document.</param>
        /// <returns></returns>
        private Interfaces.TransferObjects.DocumentObject CreateDocumentObject(Document.Columns document)
        {
            Interfaces.TransferObjects.DocumentObject result = DocumentMapper.MapToDto(document);
            result.DocumentType = GetDocumentType(document);
            return result;
        }

        /// <summary>
        /// Gets the type of the document.
        /// </summary>
        /// <param name="document">The raw document.</param>
        /// <returns></returns>
        private Interfaces.TransferObjects.DocumentTypeObject GetDocumentType(Document.Columns document)
        {
            // Each document does its own type lookup, so a package with many documents makes one
            // query per document.
            return DocumentTypeMapper.MapToDto(_DataAccessService.DataBaseFacade.DocumentTypeRepository.FindById(document.idDocumentType));
        }
    }
}
