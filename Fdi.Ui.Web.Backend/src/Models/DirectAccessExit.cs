/*
 * Request ending direct access, with a flag to invalidate the cache.
 */
namespace Fdi.Ui.Web.Backend.Models
{
	public class DirectAccessExit
	{
		public bool InvalidateCache { get; set; }
	}
}
