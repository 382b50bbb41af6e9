/*
 * File handle plus DoOpen flag, filled from JSON by FinishOpenDefaultApplicationConverter.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class FinishOpenDefaultApplication
    {
        public uint FileHandle { get; set; }

        public bool DoOpen { get; set; }
    }
}
