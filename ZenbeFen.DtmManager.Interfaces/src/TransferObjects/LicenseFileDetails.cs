/*
 * Result of checking a license file before import: the parsed license, a status and the messages
 * explaining it.
 */
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class LicenseFileDetails
	{
		public LicenseFileDetails(
			string fileName,
			DtmLicenseV1 licenseV1,
			LicensePreImportStatus preImportStatus,
			IEnumerable<StatusMessage> statusMessages)
		{
			FileName = fileName;
			PreImportStatus = preImportStatus;
			LicenseV1 = licenseV1;
			StatusMessages = statusMessages;
		}

		public string FileName { get; set; }

		public LicensePreImportStatus PreImportStatus { get; }

		public DtmLicenseV1 LicenseV1 { get; }

		public IEnumerable<StatusMessage> StatusMessages { get; set; }

		/// <summary>
		/// For any status but ReadyForImport, joins the first message's caption with its lines, so
		/// caption "Invalid" with lines "a" and "b" gives "Invalid a, b". At least one status
		/// message is needed, or First throws.
		/// </summary>
		public string PreImportFailShortDescription
		{
			get
			{
				if(PreImportStatus != LicensePreImportStatus.ReadyForImport)
				{
					return (
						StatusMessages.First().Caption
						+ " "
						+ string.Join(", ", StatusMessages.First().Messages));
				}

				return string.Empty;
			}
		}
	}
}
