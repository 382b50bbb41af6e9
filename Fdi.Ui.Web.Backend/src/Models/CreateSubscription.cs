/*
 * Request carrying the update rate asked for by a new subscription.
 */
namespace Fdi.Ui.Web.Backend.Models
{
	public class CreateSubscription
	{
		public uint RequestedUpdateRate { get; set; }
	}
}
