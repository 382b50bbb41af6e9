/*
 * Builds a DocumentTypeObject from a DocumentType row by parsing the stored name into the
 * DocumentType enum and casting the stored action number to DocumentTypeAction.
 */
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using System;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class DocumentTypeMapper
    {
        public static DocumentTypeObject MapToDto(this Interfaces.DataBaseStructure.Tables.DocumentType.Columns entity)
        {
            // Enum.Parse is case sensitive and throws when the name matches no member or is null.
            var documentType = (Interfaces.DataObjects.DocumentType) Enum.Parse(typeof(Interfaces.DataObjects.DocumentType), entity.DocumentTypeName);
            var documentTypeAction = (DocumentTypeAction) entity.Action;

            return new DocumentTypeObject
            {
                Type = documentType,
                TypeAction = documentTypeAction,
            };
        }
    }
}
