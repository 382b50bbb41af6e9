namespace Fdi.Ui.ViewModel
{
	using Fdi.Ui.Common;
	using Fdi.Ui.View;
	using Fdi.Dtm.Ui;
	using Fdi.Frame;
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.Windows.Input;
	using System.Windows.Threading;

	/// <summary>
	/// View model class defines the view model for
	/// Action Area portion of the main window of the
	/// user interface plug-in program.
	/// </summary>
	/// <threadsafety static="true" instance="true" />
	public sealed class UipActionAreaViewModel : IUipActionAreaViewModel
	{
		#region Member Variables

		/// <summary>
		/// To trace events.
		/// </summary>
		private readonly ITrace _trace;

		/// <summary>
		/// Dispatcher on which this object is created.
		/// </summary>
		private readonly Dispatcher _dispatcher;

		#endregion

		#region Public Functions

		/// <summary>
		/// Initializes a new instance of the UipActionAreaViewModel class.
		/// </summary>
		/// <param name="standardActions">Standard action.</param>
		/// <param name="applicationSpecificActions">Application specific actions.</param>
		/// <param name="localizedResources">Localized resources.</param>
		/// <param name="currentCulture">Current culture.</param>
		/// <param name="trace">Trace API supplied by host.</param>
		public UipActionAreaViewModel(IStandardActions standardActions,
			IApplicationSpecificActions applicationSpecificActions,
			LocalizedResources localizedResources,
			CultureInfo currentCulture,
			ITrace trace)
		{
			// Captures the dispatcher of the creating thread. Action-set change events and action
			// completions are marshalled back to this thread.
			_dispatcher = Dispatcher.CurrentDispatcher;

			this.StandardActions = standardActions;
			this.CurrentCulture = currentCulture;
			_trace = trace;
			this.ApplicationSpecificActions = applicationSpecificActions;

			// OK is enabled only when both the OK and Apply items are present and enabled, because
			// running it also runs Apply.
			this.StandardActionOkClickCommand = new DelegateCommand(
				new Action<object>(ExecuteStandardOkAction),
				new Predicate<object>(obj => CanExecuteOkStandardAction()));

			this.StandardActionClickCommand = new DelegateCommand(
				new Action<object>(ExecuteStandardAction),
				new Predicate<object>(CanExecuteStandardAction));

			this.AppSpecificActionClickCommand = new DelegateCommand(
				new Action<object>(ExecuteAppSpecificAction),
				new Predicate<object>(CanExecuteAppSepecificAction));

			// Either action source may be null. In that case no change events are subscribed for
			// it.
			if (this.StandardActions != null)
			{
				// Subscribe for change events. When the standard application
				// gets reset, the new actions will also change.
				this.StandardActions.StandardActionItemSetChanged += this.OnStandardActionItemSetChanged;
			}

			if (this.ApplicationSpecificActions != null)
			{
				// Subscribe for change events. When the standard application
				// gets reset, the new actions will also change.
				this.ApplicationSpecificActions.ApplicationSpecificActionItemSetChanged += this.OnApplicationSpecificActionItemSetChanged;
			}

			// The button texts are read once here, so a later change to the localized resources
			// does not relabel these buttons.
			OkButtonContent = localizedResources[ResourceKey.OkTextKey];
			ApplyButtonContent = localizedResources[ResourceKey.ApplyTextKey];
			CancelButtonContent = localizedResources[ResourceKey.CancelTextKey];
			HelpButtonContent = localizedResources[ResourceKey.HelpTextKey];
		}

		#endregion

		#region IUipActionAreaViewModel Members

		/// <summary>
		/// Gets standard actions.
		/// </summary>
		public IStandardActions StandardActions { get; }

		/// <summary>
		/// Gets application specific action.
		/// </summary>
		public IApplicationSpecificActions ApplicationSpecificActions { get; }

		/// <summary>
		/// Gets the command which invokes a standard action.
		/// </summary>
		public ICommand StandardActionClickCommand { get; }

		/// <summary>
		/// Gets the command which invokes an application specific action.
		/// </summary>
		public ICommand AppSpecificActionClickCommand { get; }

		/// <summary>
		/// Gets the command which invokes Ok standard action followed by Apply.
		/// </summary>
		public ICommand StandardActionOkClickCommand { get; }

		/// <summary>
		/// Gets display content for the OK button.
		/// </summary>
		public object OkButtonContent { get; }

		/// <summary>
		/// Gets display content for the Apply button.
		/// </summary>
		public object ApplyButtonContent { get; }

		/// <summary>
		/// Gets display content for the Cancel button.
		/// </summary>
		public object CancelButtonContent { get; }

		/// <summary>
		/// Gets display content for the Help button.
		/// </summary>
		public object HelpButtonContent { get; }

		/// <summary>
		/// Gets the current Culture to use for localization.
		/// </summary>
		public CultureInfo CurrentCulture { get; }

		/// <summary>
		/// Event is raised when any of the standard action item such as
		/// Ok, Apply, Cancel, Help are changed.
		/// </summary>
		public event StandardActionsChangedHandler StandardActionItemSetChanged;

		/// <summary>
		/// Event is raised when the application specific action items are changed.
		/// </summary>
		public event AppSpecificActionItemEventHandler AppSpecificActionItemSetChanged;

		#endregion

		#region Private Functions

		/// <summary>
		/// Handles the change event raised by application specific actions object.
		/// </summary>
		/// <param name="newActionItemSet">New action item set.</param>
		private void OnApplicationSpecificActionItemSetChanged(FdiList<ApplicationSpecificActionItem> newActionItemSet)
		{
			// The change event may arrive on another thread. Raising it through BeginInvoke runs
			// the handlers later on the UI thread, not inside the caller's call.
			_dispatcher.BeginInvoke(
				new Action(() =>
				{
					this.AppSpecificActionItemSetChanged?.Invoke(newActionItemSet);
				}));
		}

		/// <summary>
		/// Handles the change event raised by standard actions object.
		/// </summary>
		/// <param name="newActionItemSet">Action item set.</param>
		private void OnStandardActionItemSetChanged(FdiList<StandardActionItem> newActionItemSet)
		{
			_dispatcher.BeginInvoke(
				new Action(() =>
				{
					this.StandardActionItemSetChanged?.Invoke(newActionItemSet);
				}));
		}

		/// <summary>
		/// Uses delegate completion to determine whether to enable this.
		/// </summary>
		/// <returns>True to enable.</returns>
		private bool CanExecuteOkStandardAction()
		{
			// Enable this if OK and APPLY standard actions are
			// enabled otherwise disable this.
			return (this.StandardActions != null &&
				this.StandardActions.ActionItemSet.Count >= 2 &&
				this.IsStandardActionEnabled(StandardActionId.Ok) &&
				this.IsStandardActionEnabled(StandardActionId.Apply));
		}

		private bool IsStandardActionEnabled(StandardActionId actionId)
		{
			// The first item with a matching id is used. Duplicate ids after it are ignored.
			StandardActionItem okItem = this.StandardActions.ActionItemSet.FirstOrDefault(x => x.ActionId == actionId);

			// A missing item counts as disabled, as does a null item.
			return okItem?.Enabled == true;
		}

		/// <summary>
		/// Invokes the OK standard action followed by Apply.
		/// </summary>
		/// <param name="parameter">Command parameter. not used.</param>
		private void ExecuteStandardOkAction(object parameter)
		{
			// Apply starts only after the OK operation has completed. It runs even when OK failed,
			// because the continuation is called with or without an exception.
			InvokeStandardAction(StandardActionId.Ok, (ex1) =>
			{
				// Invoke Apply.
				// We do not care about the status/result of the 'apply'.
				InvokeStandardAction(StandardActionId.Apply, (ex2) =>
				{
					// Done.
				});
			});
		}

		/// <summary>
		/// Uses delegate completion to determine whether to enable this.
		/// </summary>
		/// <param name="parameter">ActionItem.</param>
		/// <returns>True to enable.</returns>
		private bool CanExecuteStandardAction(object parameter)
		{
			// The command parameter must be a StandardActionItem. Any other parameter makes the
			// cast throw.
			return ((StandardActionItem)parameter).Enabled;
		}

		private void ExecuteStandardAction(object parameter)
		{
			StandardActionId actionId = ((StandardActionItem)parameter).ActionId;

			InvokeStandardAction(actionId, (ex) =>
			{
			});
		}

		private void InvokeStandardAction(StandardActionId standardActionId, Action<Exception> continuation)
		{
			try
			{
				// The completion callback may run on another thread. EndInvokeStandardAction and
				// the continuation are therefore run on the dispatcher thread.
				this.StandardActions.BeginInvokeStandardAction(standardActionId, result =>
				{
					_dispatcher.BeginInvoke(new Action(() =>
					{
						try
						{
							// Errors from the operation surface here. They are traced and passed
							// on to the continuation instead of being thrown.
							this.StandardActions.EndInvokeStandardAction(result);
							continuation(null);
						}
						catch (Exception ex)
						{
							this.TraceException("StandardActionInvocation", ex);

							continuation(ex);
						}
					}));
				}, null);
			}
			catch (Exception ex)
			{
				// A synchronous failure to start the action also reaches the continuation, so
				// callers handle both failure paths in one place.
				this.TraceException("StandardActionInvocation", ex);
				continuation(ex);
			}
		}

		/// <summary>
		/// Uses delegate completion to determine whether to enable this.
		/// </summary>
		/// <param name="parameter">ActionItem.</param>
		/// <returns>True to enable.</returns>
		private bool CanExecuteAppSepecificAction(object parameter)
		{
			// The command parameter must be an ApplicationSpecificActionItem. Any other parameter
			// makes the cast throw.
			return ((ApplicationSpecificActionItem)parameter).Enabled;
		}

		/// <summary>
		/// Handles the application specific action invocation by starting asynchrnous operation on the standard actions.
		/// </summary>
		/// <param name="parameter">Application specific action parameter.</param>
		private void ExecuteAppSpecificAction(object parameter)
		{
			try
			{
				int actionId = ((ApplicationSpecificActionItem)parameter).ActionId;
				// No continuation is taken here. Failures are only traced.
				this.ApplicationSpecificActions.BeginInvokeApplicationSpecificAction(actionId, result =>
				{
					_dispatcher.BeginInvoke(new Action(() =>
					{
						try
						{
							this.ApplicationSpecificActions.EndInvokeApplicationSpecificAction(result);
						}
						catch (Exception ex)
						{
							this.TraceException("ApplicationSpecificActionInvocation", ex);
						}
					}));
				}, null);
			}
			catch (Exception ex)
			{
				this.TraceException("ApplicationSpecificActionInvocation", ex);
			}
		}

		/// <summary>
		/// Traces the exception.
		/// </summary>
		/// <param name="context">Traced Context.</param>
		/// <param name="exception">Exception.</param>
		private void TraceException(string context, Exception exception)
		{
			if (_trace != null)
			{
				try
				{
					// Only the exception message reaches the host trace, not the stack trace.
					_trace.TraceData(TraceEventTypes.Error, context, exception.Message);
				}
				catch (Exception)
				{
					// If the host's trace itself throws, the message goes to
					// System.Diagnostics.Trace so it is not lost.
					Trace.WriteLine("Failed to trace message using trace API supplied by Host.");
					Trace.WriteLine(exception.Message);
				}
			}
			else
			{
				Trace.WriteLine(exception.Message);
			}
		}
		#endregion
	}
}
