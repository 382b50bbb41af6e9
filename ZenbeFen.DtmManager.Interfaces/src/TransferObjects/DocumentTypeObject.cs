/*
 * Pairs a document type with the action tied to that type.
 */
using System;
using ZenbeFen.DtmManager.Interfaces.DataObjects;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class DocumentTypeObject
	{
		public DocumentType Type { get; set; }
		public DocumentTypeAction TypeAction { get; set; }
	}
}
