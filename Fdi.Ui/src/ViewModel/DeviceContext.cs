namespace Fdi.Ui.ViewModel
{
	using Fdi.Ui.DataModel;
	using Fdi.Ui.Presentation;
	using Fdi.Frame;

	/// <summary>
	/// Represents a application domain environment to display UID layout.
	/// </summary>
	internal class DeviceContext
	{
		private readonly IUidRendererState _rendererState;
		private readonly IEditContext _editContext;
		private readonly ActionExecutionController _actionExecutionController;

		private readonly DataItemStore _dataItemStore;
		private LayoutSubscriptionManager _layoutSubscriptionManager;
		private int _referenceCount;

		/// <summary>
		/// This callback is called at most once during startup and is cleared after use.
		/// </summary>
		private System.Action<DeviceContext, System.Exception> _complectionCallback;

		public DeviceContext(
			IUidRendererState rendererState,
			IEditContext editContext,
			System.Action<DeviceContext, System.Exception> completionCallback)
		{
			_rendererState = rendererState;
			_editContext = editContext;
			_complectionCallback = completionCallback;

			_actionExecutionController = new ActionExecutionController(rendererState, editContext);

			// Startup runs as a chain: the data item store, then the layout subscription manager,
			// then the completion callback. Each step starts from the previous step's callback.
			_dataItemStore = new DataItemStore(
				editContext.DeviceModel,
				rendererState.Trace,
				rendererState.Dispatcher,
                rendererState.Context == Dtm.Ui.Context.Online,
                OnDataItemStoreCreated);

            _referenceCount = 0;
		}

		private void OnDataItemStoreCreated(System.Exception ex)
		{
			if (ex != null)
			{
				Trace(TraceEventTypes.Error, ex.ToString());
				// When the store fails, the subscription manager is never created and the chain
				// stops here.
				_complectionCallback(this, ex);
				_complectionCallback = null;
				return;
			}

			_layoutSubscriptionManager = new LayoutSubscriptionManager(_editContext.DeviceModel, _rendererState, OnLayoutSubscriptionManagerCreated);
		}

		private void OnLayoutSubscriptionManagerCreated(System.Exception ex)
		{
			if (ex != null)
			{
                // If the subscription manager fails, the already created store is released. The
                // outcome of that release is ignored, and the original error goes to the caller.
                _dataItemStore.Uninitialize((_) => { });
			}

			_complectionCallback(this, ex);
			_complectionCallback = null;
		}

		private void Trace(TraceEventTypes traceEventType, string message)
		{
			if (_rendererState.Trace != null)
			{
				_rendererState.Trace.TraceEvent(traceEventType, string.Empty, message);
			}

			System.Diagnostics.Trace.WriteLine(message);
		}

		/// <summary>
		/// Occurs when uninitialized.
		/// </summary>
		public event System.EventHandler Uninitialized;

		/// <summary>
		/// Uses reference.
		/// </summary>
		public void AddReference()
		{
			++_referenceCount;
		}

		/// <summary>
		/// Releases reference and returns true if the objects should
		/// be garbage collected.
		/// </summary>
		/// <returns>True to perform cleanup.</returns>
		public bool ReleaseReference()
		{
			// When the count returns to zero, teardown runs in order: store, subscription manager,
			// IEditContext.UiClosed, then Uninitialized. The method returns true before that
			// asynchronous chain has finished.
			if(--_referenceCount == 0)
			{
                _dataItemStore.Uninitialize(DataItemStoreUninitialized);
                return true;
			}

			return false;
		}

		private void DataItemStoreUninitialized(System.Exception exception)
		{
			if (exception != null)
			{
				Trace(TraceEventTypes.Error, "Failed to unitinialize DataItemStore. " + exception.Message);
			}

			_layoutSubscriptionManager.Uninitialize(LayoutSubscriptionManagerUnitinialized);
		}

		private void LayoutSubscriptionManagerUnitinialized(System.Exception exception)
		{
			if (exception != null)
			{
				Trace(TraceEventTypes.Error, "Failed to unitinialize LayoutSubscriptionManager. " + exception.Message);
			}

			try
			{
				// A failure here is traced and reported as an unhandled exception event, but
				// Uninitialized is still raised afterwards.
				_editContext.UiClosed();
			}
			catch(System.Exception ex)
			{
				Trace(TraceEventTypes.Error, "Unhandled exception while calling IEditContext.UiClosed. " + ex.Message);
				_rendererState.RaiseUnhandledExceptionEvent(this, new System.UnhandledExceptionEventArgs(ex, false));
			}

			if (this.Uninitialized != null)
			{
				this.Uninitialized(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets device Instance Access object.
		/// </summary>
		public IEditContext EditContext => _editContext;

		/// <summary>
		/// Gets data subscription manager.
		/// </summary>
		public LayoutSubscriptionManager LayoutSubscriptionManager => _layoutSubscriptionManager;

		/// <summary>
		/// Gets data item cache.
		/// </summary>
		public DataItemStore DataItemStore => _dataItemStore;

		/// <summary>
		/// Executes implicit action.
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="help">Help.</param>
		/// <param name="action">Action.</param>
		/// <param name="actionType">Action type.</param>
		/// <param name="completionCallback">Action completion.</param>
		public void ExecuteAction(string title, string help, ActionT[] action, ActionType actionType, System.Func<bool, ActionExecutionInfo> completionCallback)
		{
			// Keeps the context alive while the action sequence runs. The reference is released
			// before the caller's callback runs.
			this.AddReference();

			// Start executing the action list.
			ActionExecutionInfo initiator = new ActionExecutionInfo(
				title,
				help,
				action,
				actionType,
				info =>
				{
					this.ReleaseReference();
					return completionCallback(info);
				});

			_actionExecutionController.ExecuteActionSequence(initiator);
		}

		/// <summary>
		/// Executes <see cref="ActionListT"/>.
		/// </summary>
		/// <param name="actionList">Action List.</param>
		/// <param name="continuation">Action Continuation callback.</param>
		public void ExecuteActionList(ActionListT actionList, System.Func<bool, ActionExecutionInfo> continuation)
		{
			// An empty or null list completes at once with true. No reference is taken and no
			// action runs.
			if (actionList == null ||
				actionList.Action == null ||
				actionList.Action.Length == 0)
			{
				// Empty action. Nothing to do.
				continuation(true);
				return;
			}

			// The first action supplies both the window title and the help text for the whole
			// list.
			string title = actionList.Action[0].Label;
			string help = actionList.Action[0].Help;

			// The device startup model requires that the first action's
			// label be used to title the window.
			this.ExecuteAction(
				title,
				help,
				actionList.Action,
				ActionType.ImplicitAction,
				continuation);
		}
	}
}
