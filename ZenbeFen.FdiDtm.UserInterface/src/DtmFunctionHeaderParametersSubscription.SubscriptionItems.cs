using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Fdi.Ui.DataModel;
using Fdi.DeviceAccess;
using Fdi.Ui;
using ZenbeFen.FdiDtm.UserInterface.Models;

namespace ZenbeFen.FdiDtm.UserInterface
{
	/// <summary>
	/// The subscribed items of the header subscription and the handling of the header root menu's layout.
	/// </summary>
	internal sealed partial class DtmFunctionHeaderParametersSubscription
	{
		/// <summary>
		/// The header root menu's layout (UID XML) changed: the parameter items of the former layout are unsubscribed
		/// and those of the new layout subscribed.
		/// </summary>
		private void HandleHeaderRootMenuChangeNotification(ChangeNotificationData notification)
		{
			var layoutXml = notification.Value?.Value as string;
			if (string.IsNullOrEmpty(layoutXml))
			{
				return;
			}

			UidLayoutInformation layout;
			using (var reader = new StringReader(layoutXml))
			{
				layout = (UidLayoutInformation)new XmlSerializer(typeof(UidLayoutInformation)).Deserialize(reader);
			}

			Unsubscribe(SubscribedItems.OfType<ParameterSubscriptionItem>().ToArray());
			Subscribe(GetParameterSubscriptionItems(layout));
		}

		/// <summary>A node of the device model subscribed for one attribute under a client handle.</summary>
		private abstract class SubscriptionItem
		{
			protected SubscriptionItem(string nodePath, bool isOnline, AttributeType attribute, uint clientHandle)
			{
				Node = new NodeSpecifier(nodePath, isOnline);
				Attribute = attribute;
				ClientHandle = clientHandle;
			}

			public NodeSpecifier Node { get; }
			public AttributeType Attribute { get; }
			public uint ClientHandle { get; }
			public MonitoredItemId MonitoredItemId { get; set; }
		}

		/// <summary>The header root menu, whose value is its layout.</summary>
		private sealed class MenuSubscriptionItem : SubscriptionItem
		{
			public MenuSubscriptionItem(string nodePath, bool isOnline, AttributeType attribute, uint clientHandle)
				: base(nodePath, isOnline, attribute, clientHandle)
			{
			}
		}

		/// <summary>A parameter of the header, with the information shown for it.</summary>
		private sealed class ParameterSubscriptionItem : SubscriptionItem
		{
			public ParameterSubscriptionItem(string nodePath, bool isOnline, AttributeType attribute, uint clientHandle)
				: base(nodePath, isOnline, attribute, clientHandle)
			{
			}

			public ParameterInfo ParameterInfo { get; set; }
		}
	}
}
