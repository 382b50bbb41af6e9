/*
 * Contract types for the license manufacturer list: each group has an optional protocol number and
 * a required set of manufacturers, each with an id and a name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer
{
	[DataContract]
	public class Manufacturers
	{
		/// <summary>
		/// Not required, so a missing protocol deserializes as 0.
		/// </summary>
		[DataMember(IsRequired = false)]
		public int Protocol
		{
			get;
			set;
		}

		[DataMember(IsRequired = true)]
		public IEnumerable<Manufacturer> Manufacturer
		{
			get;
			set;
		}
	}

	[DataContract]
	public class Manufacturer
	{
		[DataMember(IsRequired = true)]
		public int ManufacturerId
		{
			get;
			set;
		}

		[DataMember(IsRequired = true)]
		public string Name
		{
			get;
			set;
		}
	}
}
