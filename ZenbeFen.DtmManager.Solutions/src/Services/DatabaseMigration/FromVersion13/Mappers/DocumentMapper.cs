/*
 * Converts stored document rows into Document objects one to one, in input order. SetDocuments
 * must supply the rows before Map, and GetDocuments returns null until Map has run.
 */
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers
{
    class DocumentMapper
    {
        private List<Document> _Documents;

        private IEnumerable<DbDocument> _DbDocuments;

        public void Map()
        {
            var documents = new List<Document>();

            foreach (var dbDocument in _DbDocuments)
            {
                // Id comes from DocumentGuid. DocumentSource is converted with a plain cast, which
                // keeps the stored number even when no named DocumentSource member matches it.
                var document = new Document
                {
                    Id = dbDocument.DocumentGuid,
                    DocumentType = dbDocument.DocumentTypeName,
                    FileName = dbDocument.DocumentFilePath,
                    DocumentSource = (DocumentSource)dbDocument.DocumentSource
                };

                documents.Add(document);
            }

            _Documents = documents;
        }

        public void SetDocuments(IEnumerable<DbDocument> dbDocuments)
        {
            _DbDocuments = dbDocuments;
        }

        public List<Document> GetDocuments()
        {
            return _Documents;
        }
    }
}
