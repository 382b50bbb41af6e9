/*
 * A WPF user control that stands in for a web UIP by relaying the UI-function and action contracts
 * to a backend over a JSON-RPC service. InitAsync stores the service, registers two backend
 * callbacks that refresh the action item sets, then starts a remote initialization that it does
 * not wait for. Each refresh replaces one item-set property and raises the matching change event.
 * Action invocations go out as notifications and complete at once, while BeginClose waits for the
 * remote Deactivate reply before deregistering the callbacks. InitAsync must run before BeginClose
 * or either invoke method, since they use the service it stores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Controls;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.Web.Backend.Services;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.DefaultUipManager.Web
{
    /// <summary>
    /// Interaction logic for UipWebControlContainer.xaml
    /// </summary>
    public partial class UipWebControlContainer : UserControl, IDtmUiFunction, IStandardActions, IApplicationSpecificActions, IInitializableWebUip
    {
        public UipWebControlContainer()
        {
            InitializeComponent();
        }

        #region IDtmUiFunction

        /// <inheritdoc/>
        public string SystemGuiLabel { get; set; }

        /// <summary>
        /// The trace level for the UIP.
        /// </summary>
        public TraceEventTypes TraceLevel { get; set; }

        /// <inheritdoc/>
        public IStandardActions StandardActions => this;

        /// <inheritdoc/>
        public IApplicationSpecificActions CustomActions => this;

        #endregion

        #region IInitializableWebUip

        /// <inheritdoc/>
        public void Init(IDeviceAccess deviceAccess, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Context context, RegionInfo currentCountry, CultureInfo currentCulture)
        {
        }

        /// <inheritdoc/>
        public Task InitAsync(JsonRpcService jsonRpcService, TraceEventTypes traceEventTypes, string systemLabel)
        {
            _jsonRpcService = jsonRpcService;

            // These names must match the ones deregistered in BeginClose, and the backend calls
            // them when its item sets change.
            _jsonRpcService.Executor.RegisterMethod("StandardUIActionItemsChangeCallback", UpdateStandardUIActionItemSet);
            _jsonRpcService.Executor.RegisterMethod("SpecificUIActionItemsChangeCallback", UpdateApplicationSpecificItemSet);

            // The task is not awaited, so InitAsync returns a completed task before the item sets,
            // trace level or label reach the remote side.
            InitializeRemoteAsync(traceEventTypes, systemLabel);

            return Task.CompletedTask;
        }

        /// <summary>
        /// The four remote calls run in order inside one try, so a failure skips every later step.
        /// For example, if fetching the standard items fails, the trace level and system label are
        /// never sent. The catch keeps the exception from escaping this async void method.
        /// </summary>
        private async void InitializeRemoteAsync(TraceEventTypes traceEventTypes, string systemLabel)
        {
            try
            {
                await UpdateStandardUIActionItemSet();
                await UpdateApplicationSpecificItemSet();

                await _jsonRpcService.NotifyRemoteAsync("SetTraceLevel", new object[] { traceEventTypes });
                await _jsonRpcService.NotifyRemoteAsync("SetSystemLabel", new object[] { systemLabel });
            }
            catch (Exception)
            {
                // Initialization failures leave the current item sets in place. Later change
                // callbacks from the backend can still refresh them.
            }
        }

        #endregion

        /// <summary>
        /// Returns a null Task&lt;object&gt; so the same method can be registered as a backend
        /// callback and also awaited during init.
        /// </summary>
        private async Task<object> UpdateStandardUIActionItemSet()
        {
            ActionItemSet = await _jsonRpcService.ExecuteRemoteMethodAsync("GetStandardUIActionItems",
                jsonResult =>
                {
                    var ret = jsonResult.ToObject<ActionItemResponseDto>();

                    // A response without this array gives null, and the foreach in ToFdiList then
                    // throws, which fails the whole update.
                    return ToFdiList(ret.StandardUIActionItems);
                });

            // Handlers receive the new list instance, because the property has just been replaced
            // rather than edited.
            StandardActionItemSetChanged?.Invoke(ActionItemSet);

            return null;
        }

        private async Task<object> UpdateApplicationSpecificItemSet()
        {
            ApplicationSpecificActionItemSet = await _jsonRpcService.ExecuteRemoteMethodAsync("GetSpecificUIActionItems",
                jsonResult =>
                {
                    var ret = jsonResult.ToObject<ActionItemResponseDto>();

                    return ToFdiList(ret.SpecificUIActionItems);
                });

            ApplicationSpecificActionItemSetChanged?.Invoke(ApplicationSpecificActionItemSet);

            return null;
        }

        /// <summary>
        /// Copies the items in order into a new FdiList, and duplicates are kept.
        /// </summary>
        private FdiList<T> ToFdiList<T>(IEnumerable<T> items) where T : FdiDataType<T>
        {
            var list = new FdiList<T>();

            foreach (var item in items)
            {
                list.Add(item);
            }

            return list;
        }

        /// <inheritdoc/>
        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // This result is completed from the continuation below rather than on the calling
            // thread, and its value is the DeactivateCancelled flag.
            var asyncResult = new ManualAsyncResult<bool>(callback, asyncState);

            _jsonRpcService.ExecuteRemoteMethodAsync("Deactivate",
                jsonResult => jsonResult.ToObject<DeactivateResponseDto>()).ContinueWith(result =>
                {
                    // On failure the callbacks stay registered, so later change callbacks from the
                    // backend still update the item sets.
                    if (result.IsFaulted)
                    {
                        asyncResult.ReportFailure(result.Exception);
                    }
                    else
                    {
                        // Deregistration also happens when the reply reports DeactivateCancelled
                        // as true.
                        _jsonRpcService.Executor.DeregisterMethod("StandardUIActionItemsChangeCallback");
                        _jsonRpcService.Executor.DeregisterMethod("SpecificUIActionItemsChangeCallback");

                        asyncResult.ReportCompletion(result.Result.DeactivateCancelled);
                    }
                }
            );

            return asyncResult;
        }

        /// <inheritdoc/>
        public void EndClose(IAsyncResult asyncResult)
        {
        }
        public IAsyncResult BeginInvokeStandardAction(StandardActionId action, AsyncCallback callback, object asyncState)
        {
            // The notification task is not awaited, so the result returned below is already
            // complete and carries no remote failure.
            _jsonRpcService.NotifyRemoteAsync("InvokeStandardUIAction", new object[] { action });

            return new ManualAsyncResult<bool>(callback, asyncState, resultOfSynchronousCompletion: true);
        }

        /// <inheritdoc/>
        public void EndInvokeStandardAction(IAsyncResult asyncResult)
        {
        }

        /// <inheritdoc/>
        public event StandardActionsChangedHandler StandardActionItemSetChanged;


        public IAsyncResult BeginInvokeApplicationSpecificAction(int action, AsyncCallback callback, object asyncState)
        {
            // The integer action id is sent unchanged as the only argument.
            _jsonRpcService.NotifyRemoteAsync("InvokeSpecificUIAction", new object[] { action });

            return new ManualAsyncResult<bool>(callback, asyncState, resultOfSynchronousCompletion: true);
        }

        /// <inheritdoc/>
        public void EndInvokeApplicationSpecificAction(IAsyncResult asyncResult)
        {
        }

        /// <inheritdoc/>
        public event ApplicationSpecificActionsChangedHandler ApplicationSpecificActionItemSetChanged;

        #region Private fields

        /// <summary>
        /// Service for exchanging JSON-RPC requests with the backend.
        /// </summary>
        private JsonRpcService _jsonRpcService;

        #endregion

        #region Dto classes

        /// <summary>
        /// The JSON result is deserialized into this shape. Each update method reads only its own
        /// array, and State is not read.
        /// </summary>
        private class ActionItemResponseDto
        {
            public StatusCode State { get; set; }

            public StandardActionItem[] StandardUIActionItems { get; set; }

            public ApplicationSpecificActionItem[] SpecificUIActionItems { get; set; }
        }

        private class DeactivateResponseDto
        {
            public StatusCode State { get; set; }

            public bool DeactivateCancelled { get; set; }
        }

        /// <summary>
        /// Starts empty, so readers before the first refresh get an empty list instead of null.
        /// </summary>
        public FdiList<StandardActionItem> ActionItemSet { get; private set; } = new FdiList<StandardActionItem>();

        public FdiList<ApplicationSpecificActionItem> ApplicationSpecificActionItemSet { get; private set; } = new FdiList<ApplicationSpecificActionItem>();

        #endregion
    }
}
