/*
 * Data-contract shape of a license: version, publish time, manufacturer groups and registered
 * device types, all required when deserialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer
{
	[DataContract]
	public class DtmLicenseV1
	{
		[DataMember(IsRequired = true)]
		public int Version
		{
			get;
			set;
		}

		[DataMember(IsRequired = true)]
		public DateTime Published
		{
			get;
			set;
		}

		/// <summary>
		/// Each Manufacturers entry groups manufacturers under one protocol number.
		/// </summary>
		[DataMember(IsRequired = true)]
		public IEnumerable<Manufacturers> Manufacturers
		{
			get;
			set;
		}

		[DataMember(IsRequired = true)]
		public IEnumerable<RegisteredDeviceType> RegisteredDeviceTypes
		{
			get;
			set;
		}
	}
}
