/*
 * Request naming the web subscription id to delete.
 */
namespace Fdi.Ui.Web.Backend.Models
{
	public class DeleteSubscription
	{
		public uint SubscriptionId { get; set; }
	}
}
