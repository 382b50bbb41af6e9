/*
 * Carries transfer data as a single string.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class Transfer
    {
        public string Data { get; set; }
    }
}
