/*
 * Request starting direct access with a context string.
 */
namespace Fdi.Ui.Web.Backend.Models
{
	public class DirectAccessInit
	{
		public string Context { get; set; }
	}
}
