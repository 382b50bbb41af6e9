/*
 * Carries the message text for a progress bar.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class ShowProgressBar
    {
        public string Message { get; set; }
    }
}
