/*
 * Keeps one device-model subscription that feeds the device or DTM function header, choosing the
 * online or offline edit context and root menu once at construction. Subscribe creates the
 * subscription asynchronously and then subscribes the header root menu under client handle 0.
 * GetParameterSubscriptionItems turns a root menu layout into parameter items with handles from 1
 * upward. OnDataChanged sends handle 0 notifications to the root menu handler, writes the others
 * into the matching item's ParameterInfo, and passes every subscribed parameter to
 * HeaderDataChanged. Unsubscribe queues removal of every recorded item before queuing deletion of
 * the subscription, which clears SubscriptionId.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Data.Utils;
using Fdi.Ui.DataModel;
using ZenbeFen.FdiDtm.UserInterface.Models;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;
using Fdi;
using Fdi.DeviceAccess;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdi.Ui;
// The UI engine and the EDD engine have status codes and edit context references of their own; these are meant here.
using StatusCode = Fdi.DeviceAccess.StatusCode;
using EditContextReference = ZenbeFen.FdiDtm.FdiLayer.EditContextReference;

namespace ZenbeFen.FdiDtm.UserInterface
{
	/// <summary>
	/// Provides subscribable parameters for device and DTM function block header layout. 
	/// </summary>
	internal sealed partial class DtmFunctionHeaderParametersSubscription : GuiServiceComponent
	{
	#region fields

		/// <summary>
		/// Node paths of the header root menus; _IsOnline decides which one is subscribed.
		/// </summary>
		private const string OfflineHeaderRootMenuNode = "/MenuDisplayRoot/offline_header_root_menu/UID";
		private const string OnlineHeaderRootMenuNode = "/MenuDisplayRoot/online_header_root_menu/UID";
		/// <summary>
		/// Client handle reserved for the root menu item; parameter items get handles counted up
		/// from 1, so the two never collide.
		/// </summary>
		private const int MenuItemClientHandle = 0;

		private readonly bool _IsOnline;

	#endregion

	#region properties

		/// <summary>
		/// Gets the edit context.
		/// </summary>
		public FdiLayer.EditContext EditContext { get; }

		/// <summary>
		/// Gets the device model.
		/// </summary>
		private IDeviceModel DeviceModel { get; }

		/// <summary>
		/// Gets or sets the identifier of the subscription.
		/// </summary>
		private SubscriptionId SubscriptionId { get; set; }

		/// <summary>
		/// Gets a list of subscribed items.
		/// </summary>
		private List<SubscriptionItem> SubscribedItems { get; }

	#endregion

	#region constructors

		public DtmFunctionHeaderParametersSubscription([Inject] IGuiEnvironment env)
			: base(env)
		{
			// Read once, this flag selects the edit context, the root menu node and the online
			// flag passed to every subscription item.
			_IsOnline = env.Instance.Function.IsOnline;
			EditContext = new FdiLayer.EditContext(env, _IsOnline ? EditContextReference.OnlineParameters : EditContextReference.OfflineParameters);
			DeviceModel = ((IEditContext)EditContext).DeviceModel;
			SubscribedItems = new List<SubscriptionItem>();
			HeaderDataChanged = null;
		}

	#endregion

	#region public methods

		/// <summary>
		/// Gets and sets the callback that will be invoked when header data changed.
		/// </summary>
		public Action<IEnumerable<ParameterInfo>> HeaderDataChanged { get; set; }

		/// <summary>
		/// Subscribes to device or DTM function header items.
		/// </summary>
		public void Subscribe()
		{
			StartManual(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.BeginCreateSubscription), ExG.Ui.SyncHeaderSubscriptions, context =>
			{
				// OnDataChanged is registered here as the notification callback for the whole
				// subscription, and it runs for both menu and parameter notifications.
				DeviceModel.BeginCreateSubscription(MenuItemClientHandle, OnDataChanged, handle =>
				{
					Start(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.EndCreateSubscription), ExG.Ui.Exec, _ =>
					{
						try
						{
							// SubscriptionId is stored before the nested Subscribe call because
							// that call does nothing while the identifier is null.
							SubscriptionId = DeviceModel.EndCreateSubscription(handle);
							// Once we have a subscription, we can now subscribe the (offline/online) header root menu.
							Subscribe(new MenuSubscriptionItem(_IsOnline ? OnlineHeaderRootMenuNode : OfflineHeaderRootMenuNode, _IsOnline, AttributeType.Value, MenuItemClientHandle));
						}
						catch (Exception e)
						{
							Logger.LogError(this, e, "Failed to create subscription for header data.");
						}
						finally
						{
							// Every path through a StartManual callback, including early returns
							// and a failing End call, marks its context completed.
							context.SetCompletedWithStateWorkaround();
						}
					});
				}, null);
			});
		}

		/// <summary>
		/// Subscribes to the specified items.
		/// </summary>
		/// <param name="itemsToSubscribe">The items to subscribe.</param>
		private void Subscribe(params SubscriptionItem[] itemsToSubscribe)
		{
			// An empty request returns without queuing any work.
			if (itemsToSubscribe?.Length == 0)
			{
				return;
			}

			StartManual(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.BeginSubscribe), ExG.Ui.SyncHeaderSubscriptions, context =>
			{
				// SubscriptionId is null before creation has finished, after creation failed, or
				// after deletion; nothing is requested then.
				if (SubscriptionId == null)
				{
					context.SetCompletedWithStateWorkaround();
					return;
				}

				// This projection is lazy and is only evaluated when ToFdiList copies it.
				var itemsToSubscribeParameterized = itemsToSubscribe.Select(item => new MonitoredItemSpecifier(item.Node, item.Attribute, item.ClientHandle, 0u));
				DeviceModel.BeginSubscribe(SubscriptionId, ToFdiList(itemsToSubscribeParameterized), false, handle =>
				{
					Start(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.EndSubscribe), ExG.Ui.Exec, _ =>
					{
						try
						{
							var results = DeviceModel.EndSubscribe(handle);

							// Results are paired with the requested items by position. For items
							// [A, B] and results [Good, Bad], A gets its MonitoredItemId and is
							// recorded, while B is logged and dropped.
							for (int i = 0; i < results.Count; i++)
							{
								SubscribeResult result = results[i];
								SubscriptionItem item = itemsToSubscribe[i];

								if (result.ResultCode.HasFlag(StatusCode.Bad))
								{
									Logger.LogWarning(this, "Failed to subscribe header item '{0}' (StatusCode: {1})", item.Node.NodePath, result.ResultCode);
									continue;
								}

								// The stored identifier is what Unsubscribe later sends back to
								// the device model.
								item.MonitoredItemId = result.MonitoredItemId;
								SubscribedItems.Add(item);
							}
						}
						catch (Exception e)
						{
							Logger.LogError(this, e, "Failed to subscribe header data.");
						}
						finally
						{
							context.SetCompletedWithStateWorkaround();
						}
					});
				}, null);
			});
		}

		/// <summary>
		/// Unsubscribes from device or DTM function header items.
		/// </summary>
		public void Unsubscribe()
		{
			// A snapshot is passed because SubscribedItems is changed inside the EndUnsubscribe
			// callback while this array is still indexed.
			Unsubscribe(SubscribedItems.ToArray());

			StartManual(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.BeginDeleteSubscription), ExG.Ui.SyncHeaderSubscriptions, context =>
			{
				if (SubscriptionId == null)
				{
					context.SetCompletedWithStateWorkaround();
					return;
				}

				DeviceModel.BeginDeleteSubscription(SubscriptionId, handle =>
				{
					Start(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.EndDeleteSubscription), ExG.Ui.Exec, _ =>
					{
						try
						{
							DeviceModel.EndDeleteSubscription(handle);
							// Clearing the identifier makes later Subscribe and Unsubscribe calls
							// complete without contacting the device model.
							SubscriptionId = null;
						}
						catch (Exception e)
						{
							Logger.LogError(this, e, "Failed to delete subscription for header data.");
						}
						finally
						{
							context.SetCompletedWithStateWorkaround();
						}
					});
				}, null);
			});
		}

		/// <summary>
		/// Unsubscribes from the specified items.
		/// </summary>
		/// <param name="itemsToUnsubscribe">The items to unsubscribe.</param>
		private void Unsubscribe(params SubscriptionItem[] itemsToUnsubscribe)
		{
			if (itemsToUnsubscribe?.Length == 0)
			{
				return;
			}

			StartManual(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.BeginUnsubscribe), ExG.Ui.SyncHeaderSubscriptions, context =>
			{
				if (SubscriptionId == null)
				{
					context.SetCompletedWithStateWorkaround();
					return;
				}
				// Each item here came from SubscribedItems, so its MonitoredItemId was set when
				// its subscription succeeded.
				var monitoredItemIds = itemsToUnsubscribe.Select(item => item.MonitoredItemId);
				DeviceModel.BeginUnsubscribe(SubscriptionId, ToFdiList(monitoredItemIds), handle =>
				{
					Start(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(DeviceModel.EndUnsubscribe), ExG.Ui.Exec, _ =>
					{
						try
						{
							var results = DeviceModel.EndUnsubscribe(handle);

							for (int i = 0; i < results.Count; i++)
							{
								UnsubscribeResult result = results[i];
								// As with subscribing, result i belongs to item i of the request.
								SubscriptionItem item = itemsToUnsubscribe[i];

								if (result.ResultCode.HasFlag(StatusCode.Bad))
								{
									Logger.LogWarning(this, "Failed to unsubscribe header item '{0}' (StatusCode: {1})", item.Node.NodePath, result.ResultCode);
									continue;
								}

								// Only items whose unsubscription succeeded are removed; failed
								// ones stay recorded.
								SubscribedItems.Remove(item);
							}
						}
						catch (Exception e)
						{
							Logger.LogError(this, e, "Failed to unsubscribe header data.");
						}
						finally
						{
							context.SetCompletedWithStateWorkaround();
						}
					});
				}, null);
			});
		}

	#endregion

	#region private methods

		/// <summary>
		/// Occurs when data change notifications are received.
		/// </summary>
		/// <param name="subscriptionId">The identifier of the subscription.</param>
		/// <param name="changeNotifications">The change notifications.</param>
		private void OnDataChanged(SubscriptionId subscriptionId, IEnumerable<ChangeNotificationData> changeNotifications)
		{
			// Processing is queued through Start rather than run in the callback, and any
			// exception is logged, not rethrown.
			Start(nameof(DtmFunctionHeaderParametersSubscription) + "." + nameof(OnDataChanged), ExG.Ui.SyncHeaderSubscriptions, _ =>
			{
				try
				{
					UpdateSubscribedItems(changeNotifications, out var parametersChanged);
					if (parametersChanged)
					{
						// The callback receives all subscribed parameters, not only the changed
						// ones, as a deferred query over SubscribedItems that is evaluated when
						// the consumer enumerates it.
						HeaderDataChanged?.Invoke(SubscribedItems.OfType<ParameterSubscriptionItem>().Select(item => item.ParameterInfo));
					}
				}
				catch (Exception e)
				{
					Logger.LogError(this, e, "Failed to update header data.");
				}
			});
		}

		/// <summary>
		/// Updates the subscribed items with the specified change notifications.
		/// </summary>
		/// <param name="changeNotifications">The change notifications.</param>
		/// <param name="parametersChanged">Out parameter that indicates whether parameters has changed.</param>
		private void UpdateSubscribedItems(IEnumerable<ChangeNotificationData> changeNotifications, out bool parametersChanged)
		{
			parametersChanged = false;
			foreach (ChangeNotificationData notification in changeNotifications)
			{
				// Notifications with a bad status are skipped, so the item keeps its previous
				// value.
				if (notification.StatusCode.HasFlag(StatusCode.Bad))
				{
					continue;
				}

				// Handle 0 notifications concern the root menu itself and are passed to the menu
				// handler instead of to a parameter.
				if (notification.ClientHandle == MenuItemClientHandle)
				{
					HandleHeaderRootMenuChangeNotification(notification);
					continue;
				}

				// Handle 0 is handled above, so a match here is an item with a handle of 1 or
				// more; notifications for handles no longer recorded find nothing and are ignored.
				var item = SubscribedItems.FirstOrDefault(i => i.ClientHandle == notification.ClientHandle);
				if (item != null)
				{
					((ParameterSubscriptionItem)item).ParameterInfo.SetValue(notification.Value);
					parametersChanged = true;
				}
			}
		}

		/// <summary>
		/// Walks the root menu's items in order, and each column break after the first position
		/// starts a new column. For [P1, Break, P2, P3, Break, P4], P1 gets order 0 and handle 1,
		/// P2 and P3 get order 1 and handles 2 and 3, and P4 gets order 2 and handle 4. Items that
		/// are neither parameters nor later column breaks add nothing.
		/// </summary>
		private SubscriptionItem[] GetParameterSubscriptionItems(UidLayoutInformation uidLayoutInformation)
		{
			var headerRootMenuT = (MenuT)uidLayoutInformation.Item;

			uint clientHandle = 0;
			uint order = 0;

			var subscriptionItems = new List<SubscriptionItem>();
			for (int i = 0; i < headerRootMenuT.ItemList.Length; i++)
			{
				var item = headerRootMenuT.ItemList[i];

				// A column break at index 0 does not raise the order, so the first column is
				// always order 0.
				if (item is ColumnBreakT && i > 0)
				{
					order++;
					continue;
				}

				if (item is ParameterT parameterT)
				{
					// Enumeration parameters are subscribed through their CurrentLabel attribute
					// and all others through Value.
					var attribute = parameterT.UITemplate.Item is EnumerationItemListT ? AttributeType.CurrentLabel : AttributeType.Value;
					var parameterInfo = new ParameterInfo(parameterT.Label, parameterT.Unit, string.Empty, order);
					// Pre-increment makes the first handle 1, which keeps it clear of
					// MenuItemClientHandle.
					var subscriptionItem = new ParameterSubscriptionItem(parameterT.NodePath, _IsOnline, attribute, ++clientHandle)
					{
						ParameterInfo = parameterInfo
					};
					subscriptionItems.Add(subscriptionItem);
				}
			}

			return subscriptionItems.ToArray();
		}

		/// <summary>
		/// Copies the sequence into the FdiList form taken by the device model's subscribe and
		/// unsubscribe calls, and forces any lazy projection to run.
		/// </summary>
		private FdiList<T> ToFdiList<T>(IEnumerable<T> items)
			where T : FdiDataType<T>
		{
			var fdiList = new FdiList<T>();
			fdiList.AddRange(items);
			return fdiList;
		}

	#endregion
	}
}
