/*
 * Stored package: id, version, import time, documents, UIPs, type, GUID, FdiTechVersion and its
 * signature and certificate checks.
 */
using System;
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class PackageObject
	{
		public long Id { get; set; }
		/// <summary>
		/// System.Version, so versions compare component by component.
		/// </summary>
		public Version Version { get; set; }
		public DateTime Imported { get; set; }
		public ICollection<DocumentObject> Documents { get; set; }
		public ICollection<UipObject> Uips { get; set; }
		public PackageTypeObject PackageType { get; set; }
		public string PackageGuid { get; set; }
		public Version FdiTechVersion { get; set; }
		public SignatureStatus SignatureStatus { get; set; }
		public CertificateStatus CertificateStatus { get; set; }
	}
}
