/*
 * Reads from an import file handle, limited by MaxLength.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class ReadImport
    {
        public uint FileHandle { get; set; }

        public int MaxLength { get; set; }
    }
}
