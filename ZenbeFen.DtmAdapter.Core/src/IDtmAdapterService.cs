using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Core
{
	/// <summary>
	/// A service of the DTM adapter: a DTM service that runs with the adapter's service environment.
	/// </summary>
	public interface IDtmAdapterService : IDtmService
	{
	}
}
