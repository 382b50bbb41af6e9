/*
 * File handle and byte data for a write to an export.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class WriteExport
    {
        public uint FileHandle { get; set; }
        public byte[] Data { get; set; }
    }
}
