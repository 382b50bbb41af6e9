/*
 * Carries only the file handle of an import to finish.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class FinishImport
    {
        public uint FileHandle { get; set; }
    }
}
