/*
 * One document's file path, its type descriptor and where it came from.
 */
using ZenbeFen.DtmManager.Interfaces.DataObjects;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class DocumentObject
	{
		public string DocumentFilePath { get; set; }
		public DocumentTypeObject DocumentType { get; set; }
		public DocumentSource DocumentSource { get; set; }
	}
}
