/*
 * Carries a file handle with a DoSave flag for finishing an export.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class FinishExport
    {
        public uint FileHandle { get; set; }

        public bool DoSave { get; set; }
    }
}
