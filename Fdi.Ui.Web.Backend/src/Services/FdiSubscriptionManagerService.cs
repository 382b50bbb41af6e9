/*
 * Maps FDI subscription and monitored-item ids to sequential uint ids that are handed to the web
 * client. It forwards the data changes of each registered subscription to the client as a JSON-RPC
 * "DataChangeCallback" notification. Two separate locks each guard one dictionary together with
 * its counter. A data-change callback is attached when a subscription is added and detached when
 * it is removed. A monitored-item mapping is removed only when the unsubscribe result for that
 * item is Good.
 */
using Fdi.DeviceAccess;

using System;
using System.Collections.Generic;
using System.Linq;


namespace Fdi.Ui.Web.Backend.Services
{
	internal class FdiSubscriptionManagerService : IFdiSubscriptionManagerService
	{
		private readonly JsonRpcService _jsonRpcService;
		private readonly IDataChangeCallbackSource _dataChangeCallbackSource;

		private object _lockSubscriptions = new object();
		private object _lockMonitoredItemIds = new object();
		/// <summary>
		/// Both counters start at 1, so 0 is never issued; ids are not reused after removal.
		/// </summary>
		private uint _nextWebSubscriptionId = 1;
		private uint _nextWebMonitoredItemId = 1;
		private readonly Dictionary<uint, SubscriptionId> _subscriptions = new Dictionary<uint, SubscriptionId>();
		private readonly Dictionary<uint, MonitoredItemId> _monitoredItemIds = new Dictionary<uint, MonitoredItemId>();

		public FdiSubscriptionManagerService(JsonRpcService jsonRpcService, IDataChangeCallbackSource dataChangeCallbackSource)
		{
			_jsonRpcService = jsonRpcService;
			_dataChangeCallbackSource = dataChangeCallbackSource;
		}

		public uint AddSubscription(SubscriptionId newFdiSubscriptionId)
		{

			uint newWebSubscriptionId;
			lock (_lockSubscriptions)
			{
				// Post-increment under the lock: the first call returns 1 and leaves the counter
				// at 2, so concurrent callers get distinct ids.
				newWebSubscriptionId = _nextWebSubscriptionId++;
				_subscriptions.Add(newWebSubscriptionId, newFdiSubscriptionId);
			}

			// The callback captures the web id, so the client receives the id it knows rather than
			// the FDI subscription id passed to the callback.
			DataChangeCallback fdiCallback = (fdiSubscriptionId, values) =>
				{
					ForwardValuesToUip(newWebSubscriptionId, values);
				};

			_dataChangeCallbackSource.AddDataChangeCallback(newFdiSubscriptionId, fdiCallback);
			return newWebSubscriptionId;
		}

		/// <summary>
		/// Builds one anonymous object per notification, with an inner Value of null when the
		/// notification has none. The errors list is filled in the same order, null entries
		/// included, so three notifications give three values and three errors matched by index.
		/// </summary>
		private void ForwardValuesToUip(uint subscriptionId, FdiList<ChangeNotificationData> values)
		{
			var webValues = new List<object>(values.Count);
			var webErrors = new List<InnerErrorInfo>(values.Capacity);
			foreach(var singleChangeNotification in values)
			{
				webErrors.Add(singleChangeNotification.InnerErrorInfo);

				var webSingleChangeNotification =
					new
					{
						ClientHandle = singleChangeNotification.ClientHandle,
						Result = new
						{
							Value = singleChangeNotification.Value != null ? new
							{
								Value = singleChangeNotification.Value.Value,
								DataType = singleChangeNotification.Value.DataType
							} : null,
							StatusCode = singleChangeNotification.StatusCode,
							SourceTimestamp = singleChangeNotification.SourceTimestamp,
							ServerTimestamp = singleChangeNotification.ServerTimestamp,
						}
					};

				webValues.Add(webSingleChangeNotification);
			}

			_jsonRpcService.NotifyRemoteAsync("DataChangeCallback", new object[] { subscriptionId, webValues, webErrors });
		}

		public SubscriptionId GetFdiSubscriptionId(uint webSubscription)
		{
			lock (_lockSubscriptions)
			{
				// An unknown web id throws FdiInvalidSubscriptionIdException instead of returning
				// a default.
				if (!_subscriptions.ContainsKey(webSubscription))
				{
					throw new FdiInvalidSubscriptionIdException();
				}

				return _subscriptions[webSubscription];
			}
		}

		/// <summary>
		/// An unknown id throws before anything changes. The mapping is removed under the lock, and
		/// the callback is then detached outside it.
		/// </summary>
		public SubscriptionId RemoveSubscription(uint subscriptionId)
		{
			SubscriptionId fdiSubscriptionId;
			lock (_lockSubscriptions)
			{
				if (!_subscriptions.ContainsKey(subscriptionId))
				{
					throw new FdiInvalidSubscriptionIdException();
				}

				fdiSubscriptionId = _subscriptions[subscriptionId];
				_subscriptions.Remove(subscriptionId);
			}

			_dataChangeCallbackSource.RemoveDataChangeCallback(fdiSubscriptionId);

			return fdiSubscriptionId;
		}


		public uint AddFdiMonitoredItemId(MonitoredItemId monitoredItemId)
		{

			uint newWebMonitoredItemId;
			lock (_lockMonitoredItemIds)
			{
				newWebMonitoredItemId = _nextWebMonitoredItemId++;
				_monitoredItemIds.Add(newWebMonitoredItemId, monitoredItemId);
			}

			return newWebMonitoredItemId;
		}

		/// <summary>
		/// The result has the same length and order as webIds. An unknown id gets a new default
		/// MonitoredItemId, so later ids keep their positions; empty input returns an empty list
		/// without taking the lock.
		/// </summary>
		public FdiList<MonitoredItemId> GetFdiMonitoredItemIds(IReadOnlyList<uint> webIds)
		{
			var result = new FdiList<MonitoredItemId>();
			if (webIds.Count > 0)
			{
				lock (_lockMonitoredItemIds)
				{
					foreach (var webId in webIds)
					{
						MonitoredItemId fdiMonitoredItemdId;
						_monitoredItemIds.TryGetValue(webId, out fdiMonitoredItemdId);
						if (fdiMonitoredItemdId != null)
						{
							result.Add(fdiMonitoredItemdId);
						}
						else
						{
							result.Add(new MonitoredItemId());
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Results are paired with web ids by index, so monitoredItemWebIds must be at least as
		/// long as unsubscribeResults. For example, ids [5, 6] with results [Good, Bad] remove only
		/// 5. Null or empty results remove nothing.
		/// </summary>
		public void RemoveMonitoredItemIds(IReadOnlyList<uint> monitoredItemWebIds, IReadOnlyList<UnsubscribeResult> unsubscribeResults)
		{
			if (unsubscribeResults != null && unsubscribeResults.Count() > 0)
			{
				lock (_lockMonitoredItemIds)
				{
					for (int i = 0; i < unsubscribeResults.Count(); i++)
					{
						var unsubResult = unsubscribeResults[i];
						if (unsubResult != null && unsubResult.ResultCode == StatusCode.Good)
						{
							var monitoredItemWebId = monitoredItemWebIds[i];
							if (monitoredItemWebIds.Contains(monitoredItemWebId))
							{
								_monitoredItemIds.Remove(monitoredItemWebId);
							}
						}
					}
				}
			}
		}
	}
}
