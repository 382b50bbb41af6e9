/*
 * Identifies a user interface by UipId and whether to open it modally.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class OpenUserInterface
    {
        public string UipId { get; set; }

        public bool OpenModal { get; set; }
    }
}
