/*
 * Import request with suggested file name, file filter and starting filter index.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class Import
    {
        public string SuggestedFileName { get; set; }

        public string Filter { get; set; }

        public int SuggestedFilterIndex { get; set; }
    }
}
