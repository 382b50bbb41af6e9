/*
 * Carries only the suggested file name for opening a default application.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class InitOpenDefaultApplication
    {
        public string SuggestedFileName { get; set; }
    }
}
