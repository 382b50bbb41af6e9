/*
 * Service name constants whose values equal their identifiers through nameof.
 */
using Fdt.Dtm.DataAccess;

namespace ZenbeFen.FdiDtm
{
	internal static class ServiceName
	{
		public const string LazyProxy = nameof(LazyProxy);
		public const string Factory = nameof(Factory);
	}
}
