/*
 * Request naming the UIP handle to close; the handle may be absent.
 */
namespace Fdi.Ui.Web.Backend.Models
{
	public class CloseUserInterface
	{
		public uint? UipHandle { get; set; }
	}
}
