/*
 * Response with the new web subscription id and the revised update rate.
 */
namespace Fdi.Ui.Web.Backend.Models
{
	public class CreateSubscriptionResultResponse : BaseResponse
	{
		public string SubscriptionId { get; set; }
		public uint RevisedUpdateRate { get; set; }
	}
}
