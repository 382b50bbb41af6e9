/*
 * Marker attribute with no data; only its presence carries meaning.
 */
using System;

namespace ZenbeFen.DtmManager.Interfaces.DataBaseStructure
{
	public class IdAttribute : Attribute
	{
		public IdAttribute()
		{ }
	}
}
