/*
 * Flat query-result row joining manufacturer, protocol, classification and device-type fields with
 * the license publish time.
 */
using System;
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;

namespace ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer
{
	public class LicenseInfo : IQueryResult
	{
		public string ManufacturerName { get; set; }
		/// <summary>
		/// Ids here are long, while the license contract uses int codes.
		/// </summary>
		public long ManufacturerId { get; set; }
		public string ProtocolName { get; set; }
		public string ProtocolLogo { get; set; }
		public string DeviceClassification { get; set; }
		public long DeviceTypeCode { get; set; }
		public string DeviceTypeName { get; set; }
		public DateTime LicensePublished { get; set; }
	}
}
