/*
 * Import read reply carrying raw data bytes on top of the BaseResponse members.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class ReadImportResult : BaseResponse
    {
        public byte[] Data { get; set; }
    }
}
