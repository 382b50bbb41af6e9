/*
 * Maps a Document row to a DocumentObject with its file path and source. The stored integer is
 * cast straight to DocumentSource, so a value with no matching member passes through unchecked.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class DocumentMapper
    {
        public static DocumentObject MapToDto(this Document.Columns entity)
        {
            return new DocumentObject
            {
                DocumentFilePath = entity.DocumentFilePath,
                DocumentSource = (DocumentSource) entity.DocumentSource,
            };
        }
    }
}
