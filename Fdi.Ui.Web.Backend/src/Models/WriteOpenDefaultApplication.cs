/*
 * File handle and byte data written for opening a default application.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class WriteOpenDefaultApplication
    {
        public uint FileHandle { get; set; }

        public byte[] Data { get; set; }
    }
}
