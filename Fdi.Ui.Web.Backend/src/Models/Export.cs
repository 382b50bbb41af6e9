/*
 * Export request with a suggested file name, a filter and a default filter index.
 */
namespace Fdi.Ui.Web.Backend.Models
{
	public class Export
	{
		public string SuggestedFileName { get; set; }
		public string Filter { get; set; }
		public int SuggestedFilterIndex { get; set; }
	}
}
