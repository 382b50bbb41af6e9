/*
 * These view models drive the pending-action prompts. Each one takes its renderer state from a
 * PendingActionViewModel, sets Prompt and a Buttons array bound to commands, and builds its reply
 * through CreateResponseUidXmlHelper. Error and info requests only show a message; input requests
 * get the reply value from a subclass's GetInputValue. ParameterInputRequestViewModel starts
 * asynchronously: it opens a DeviceContext, runs any pre-edit actions, and builds the parameter
 * view on the dispatcher thread before it calls the continuation. While the parameter is being
 * modified, it holds back Abort and Next and replays them once the modification state settles.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Content;
using Fdi.Ui.Common;
using System.Windows;

namespace Fdi.Ui.ViewModel.PendingAction
{
	/// <summary>
	/// Holds a caption, command and optional argument for one dialog button, all fixed at
	/// construction; the argument defaults to null.
	/// </summary>
	public class ButtonViewModel
	{
		private readonly string _buttonText;
		private readonly ICommand _command;
		private readonly object _commandParameter;

		internal ButtonViewModel(string buttonText, ICommand command, object commandParameter = null)
		{
			_buttonText = buttonText;
			_command = command;
			_commandParameter = commandParameter;
		}

		public string ButtonText
		{
			get { return _buttonText; }
		}

		public ICommand Command
		{
			get { return _command; }
		}

		public object CommandParameter
		{
			get { return _commandParameter; }
		}
	}

	public class ErrorRequestViewModel : ActionRequestViewModel
	{
		internal ErrorRequestViewModel(PendingActionViewModel pendingActionViewModel, string errorMessage, Action okPressed)
			: base(pendingActionViewModel.RendererState)
		{
			Prompt = errorMessage;

			// The command ignores its argument and runs okPressed on every execution.
			ICommand okCommand = new DelegateCommand(arg => okPressed());

			Buttons = new[]{ new ButtonViewModel(pendingActionViewModel.OkText, okCommand) };
		}

		/// <summary>
		/// An error request builds no reply XML and returns null instead.
		/// </summary>
		internal override string CreateResponseUidXml()
		{
			return null;
		}
	}
	public class InfoRequestViewModel : ActionRequestViewModel
	{
		internal InfoRequestViewModel(PendingActionViewModel pendingActionViewModel, InfoRequestT infoRequest)
			:base( pendingActionViewModel.RendererState )
		{
			Prompt = infoRequest.Message;
		}

		internal override string CreateResponseUidXml()
		{
			var responseData = new ResponseT();
			var createResponse = CreateResponseUidXmlHelper( ActionResponseType.AcknowledgementResponse, responseData );
			return createResponse;
		}


		/// <summary>
		/// Builds the same acknowledgement XML as the instance method, without needing a request
		/// instance.
		/// </summary>
		internal static string CreateInfoResponseUidXml()
		{
			var responseData = new ResponseT();
			var createResponse = CreateResponseUidXmlHelper( ActionResponseType.AcknowledgementResponse, responseData );
			return createResponse;
		}
	}

	/// <summary>
	/// View model base for requests without a by-value implementation:
	/// <see cref="InputTextRequestT"/>
	/// </summary>
	public abstract class InputRequestViewModelBase : ActionRequestViewModel
	{
		private readonly PendingActionViewModel _pendingActionViewModel;

		internal InputRequestViewModelBase(PendingActionViewModel pendingActionViewModel, InputRequestT inputRequest)
			:base( pendingActionViewModel.RendererState )
		{
			_pendingActionViewModel = pendingActionViewModel;
			Prompt = inputRequest.Prompt;
			var inputValue = inputRequest.InputValue;
			Label  = inputValue.Label;
			Help = inputValue.Help;

			// Abort comes first and Next second; both bind straight to the pending action's shared
			// commands, without the deferral wrappers that parameter input uses.
			Buttons = new []
			{
				new ButtonViewModel( pendingActionViewModel.AbortText, pendingActionViewModel.AbortCommand ),
				new ButtonViewModel( pendingActionViewModel.NextText, pendingActionViewModel.NextCommand )
			};
		}

		internal abstract VariantT GetInputValue();

		/// <summary>
		/// Forwards to the pending action's shared flag, so a subclass can gate Next on its own
		/// input state.
		/// </summary>
		internal bool NextCommandEnabled
		{
			get { return _pendingActionViewModel.NextCommandEnabled; }
			set { _pendingActionViewModel.NextCommandEnabled = value; }
		}

		#region Response XML

		internal override string CreateResponseUidXml()
		{
			// The subclass supplies the value, which is wrapped in an InputResponseT and sent as
			// an InputResponse.
			var inputValue = GetInputValue();

			var responseData = new InputResponseT
			{
				InputValue = inputValue
			};

			var createResponse = CreateResponseUidXmlHelper( ActionResponseType.InputResponse, responseData );
			return createResponse;
		}
		#endregion
	}

	public class ParameterInputRequestViewModel : ActionRequestViewModel
	{
		/// <summary>
		/// Language independent parameter object from UID where the ButtonViewModels are dependent.
		/// <see cref="Prompt"/>
		/// </summary>
		private readonly ParameterT _parameter;
		/// <summary>
		/// Kept as a field so OnChangeStateChanged can raise CanExecuteChanged on the Next button.
		/// </summary>
		private readonly Fdi.Ui.Common.DelegateCommand _nextCommand;
		private readonly IEditContext _editContext;
		private readonly PendingActionViewModel _pendingActionViewModel;
		/// <summary>
		/// The shared Next flag as it was when the parameter entered the Error change state;
		/// OnChangeStateChanged uses it to decide whether to re-enable Next.
		/// </summary>
		private bool _wasNextCommandEnabled;
		private bool _isDisposed;
		private DeviceContext _deviceContext;
		private System.Windows.FrameworkElement _parameterView;
		private IParameterViewModelBase _parameterViewModel;
		/// <summary>
		/// The last ModificationState copied from the parameter view model; Abort and Next go
		/// through only while it is None or ModificationFailed.
		/// </summary>
		private ModificationState _parameterModificationState;
		/// <summary>
		/// Set when Abort or Next is pressed while a modification is running;
		/// OnModificationStateChanged replays the request on the next state change.
		/// </summary>
		private bool _actionCancelRequested;
		private bool _actionFinishRequested;
		/// <summary>
		/// Null unless CompletingModification has disabled the view, in which case it holds the
		/// view's earlier IsEnabled value so it can be restored.
		/// </summary>
		private bool? _wasParameterViewEnabled;

		internal ParameterInputRequestViewModel(PendingActionViewModel pendingActionViewModel, ParameterInputRequestT parameterInputRequest, IEditContext editContext)
			:base( pendingActionViewModel.RendererState )
		{
			_editContext = editContext;
			_pendingActionViewModel = pendingActionViewModel;
			if (parameterInputRequest.Parameter == null)
				throw new InvalidOperationException("Parameter input request without parameter received.");

			_parameter = parameterInputRequest.Parameter;
			Prompt = parameterInputRequest.Prompt;
			
			_isDisposed = false;
			_deviceContext = null;
			// Both wrappers reuse the shared CanExecute checks but send execution through
			// TryCancelAction and FinishCurrentAction, so a press can be deferred.
			var cancelCommand = new DelegateCommand(TryCancelAction, _pendingActionViewModel.AbortCommand.CanExecute);
			_nextCommand = new DelegateCommand(FinishCurrentAction, _pendingActionViewModel.NextCommand.CanExecute);
			Buttons = new[] { new ButtonViewModel(_pendingActionViewModel.AbortText, cancelCommand), new ButtonViewModel(_pendingActionViewModel.NextText, _nextCommand) };
		}

		/// <summary>
		/// <see cref="DeviceContext"/>
		/// </summary>
		/// <param name="continuation"></param>
		internal override void Initialize(Action<UiEngineException> continuation)
		{
			// The new DeviceContext is not stored here; its callback delivers it, and the
			// continuation later receives null on success or a UiEngineException.
			new DeviceContext(_pendingActionViewModel.RendererState, _editContext, (deviceContext, exception) => DeviceContextInitialized(deviceContext, exception, continuation));
		}

		private void DeviceContextInitialized(DeviceContext deviceContext, Exception exception, Action<UiEngineException> continuation)
		{
			// On failure the pending action is failed unless this object is already disposed; the
			// continuation is not called on this path.
			if (exception != null)
			{
				if (!_isDisposed)
				{
					_pendingActionViewModel.FailCurrentActionRequest(new Exception("Parameter input request failed to access provided edit context.", exception));
				}
				return;
			}

			// The reference is taken before the disposed check, so that a Dispose that ran
			// meanwhile still gets a matching release. Otherwise _deviceContext owns the
			// reference, and Dispose releases it.
			deviceContext.AddReference();

			if (_isDisposed)
			{
				deviceContext.ReleaseReference();
				return;
			}

			_deviceContext = deviceContext;

			ExecutePreEditActions(_parameter, continuation);
		}

		private void ExecutePreEditActions(ParameterT parameter, Action<UiEngineException> continuation)
		{
			// With no pre-edit actions, completion runs at once as a success.
			if (parameter.PreEditActionList == null || parameter.PreEditActionList.Action == null || parameter.PreEditActionList.Action.Length == 0)
			{
				OnPreEditActionCompletion(true, continuation);
				return;
			}

			// The first action's label and help describe the whole list, which runs as a single
			// implicit action.
			var actionT = parameter.PreEditActionList.Action[0];
			_deviceContext.ExecuteAction(actionT.Label, actionT.Help, parameter.PreEditActionList.Action,
				ActionType.ImplicitAction, succeeded => OnPreEditActionCompletion(succeeded, continuation));
		}

		/// <summary>
		/// The work is queued with BeginInvoke so that the view is built on the dispatcher thread,
		/// and the method returns null at once. The disposed check sits inside the queued delegate
		/// because disposal can happen before it runs.
		/// </summary>
		private ActionExecutionInfo OnPreEditActionCompletion(bool succeeded, Action<UiEngineException> continuation)
		{
			_pendingActionViewModel.RendererState.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (_isDisposed)
				{
					return;
				}

				if (!succeeded)
				{
					continuation(new UiEngineException(UiEngineErrorCode.InvalidActionResponse));
					return;
				}

				_parameterViewModel = ParameterViewModelBase.CreateParameterViewModel(_pendingActionViewModel.RendererState, _deviceContext, _parameter, null, true);
				this.ParameterView = _pendingActionViewModel.RendererState.ViewFactory.CreateUidParameterView(_parameterViewModel);

				if (this.ParameterView == null)
				{
					Trace(TraceEventTypes.Error, "Failed to create view for parameter " + _parameter.NodePath);
					continuation(new UiEngineException(UiEngineErrorCode.InvalidActionResponse));
					return;
				}

				// The handler is attached only after a view exists, which matches Dispose
				// detaching it only when ParameterView is non-null.
				_parameterViewModel.PropertyChanged += ParameterViewModelOnPropertyChanged;

				continuation(null);

			}));

			return null;
		}

		public FrameworkElement ParameterView
		{
			get { return _parameterView; }
			private set
			{
				if (_parameterView == value)
					return;

				_parameterView = value;
				OnPropertyChanged("ParameterView");
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Repeated calls return early, so the parameter view model is disposed and the device
			// reference released at most once.
			if (_isDisposed)
			{
				return;
			}

			_isDisposed = true;

			if (_parameterViewModel != null)
			{
				if (this.ParameterView != null)
				{
					_parameterViewModel.PropertyChanged -= ParameterViewModelOnPropertyChanged;
				}

				this._parameterViewModel.Dispose();
				this._parameterViewModel = null;
			}

			if (_deviceContext != null)
			{
				this._deviceContext.ReleaseReference();
				_deviceContext = null;
			}

			base.Dispose(disposing);
		}

		private void TryCancelAction(object argument)
		{
			// Abort goes ahead only if no modification is running and the shared abort can
			// execute; otherwise the request is remembered. For example, pressing Abort during
			// CompletingModification sets _actionCancelRequested, and a later change to None calls
			// this method again.
			if (!((_parameterModificationState == ModificationState.None || _parameterModificationState == ModificationState.ModificationFailed)
				& _pendingActionViewModel.AbortCommand.CanExecute(argument)))
			{
				_pendingActionViewModel.IsExecutingNestedAction = true;
				_actionCancelRequested = true;
				return;
			}

			_pendingActionViewModel.AbortCommand.Execute(argument);
		}

		private void FinishCurrentAction(object argument)
		{
			if (!((_parameterModificationState == ModificationState.None || _parameterModificationState == ModificationState.ModificationFailed)
				&& _pendingActionViewModel.NextCommand.CanExecute(argument)))
			{
				_pendingActionViewModel.IsExecutingNestedAction = true;
				_actionFinishRequested = true;
				return;
			}

			_pendingActionViewModel.NextCommand.Execute(argument);
		}

		private void ParameterViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ModificationState")
			{
				OnModificationStateChanged();
				return;
			}

			if (e.PropertyName == "ChangeState")
			{
				OnChangeStateChanged();
			}
		}

		private void OnModificationStateChanged()
		{
			_parameterModificationState = this._parameterViewModel.ModificationState;
			UpdateViewEnableState();

			// A failure other than InvalidUserInput fails the whole request. After
			// InvalidUserInput the state is ModificationFailed, so a deferred Abort or Next now
			// proceeds.
			if (_parameterModificationState == ModificationState.ModificationFailed && _parameterViewModel.ModificationFailure != ModificationFailure.InvalidUserInput)
			{
				_pendingActionViewModel.FailCurrentActionRequest(new UiEngineException(UiEngineErrorCode.InvalidActionResponse));
				return;
			}

			if (_actionCancelRequested)
			{
				TryCancelAction(null);
				return;
			}

			if (_actionFinishRequested)
			{
				FinishCurrentAction(null);
			}
		}

		/// <summary>
		/// In None or ModificationFailed the nested-action flag is cleared. CompletingModification
		/// saves and disables the view's enabled state, and any later state restores it. For
		/// example, an enabled view that goes to CompletingModification saves true and is disabled;
		/// a change to None then re-enables it and clears the saved value.
		/// </summary>
		private void UpdateViewEnableState()
		{
			if (_parameterModificationState == ModificationState.None || _parameterModificationState == ModificationState.ModificationFailed)
			{
				_pendingActionViewModel.IsExecutingNestedAction = false;
			}

			if (_parameterModificationState == ModificationState.CompletingModification)
			{
				_wasParameterViewEnabled = this.ParameterView.IsEnabled;
				this.ParameterView.IsEnabled = false;
				return;
			}

			if (_wasParameterViewEnabled != null)
			{
				this.ParameterView.IsEnabled = _wasParameterViewEnabled.Value;
				_wasParameterViewEnabled = null;
			}
		}

		private void OnChangeStateChanged()
		{
			// An Error change state disables Next, unless the server value is still being updated.
			// Next is re-enabled only if it was enabled before that error.
			if (_parameterViewModel.ChangeState == ChangeState.Error && !_parameterViewModel.IsUpdatingServerValue)
			{
				_wasNextCommandEnabled = _pendingActionViewModel.NextCommandEnabled;
				_pendingActionViewModel.NextCommandEnabled = false;
				_nextCommand.FireCanExecuteChanged();
			}
			else if (!_pendingActionViewModel.NextCommandEnabled && _wasNextCommandEnabled)
			{
				_pendingActionViewModel.NextCommandEnabled = true;
				_nextCommand.FireCanExecuteChanged();
			}
		}

		internal override string CreateResponseUidXml()
		{
			// The reply is an empty ParameterInputResponse acknowledgement that carries no
			// parameter value.
			var responseData = new ResponseT();
			var createResponse = CreateResponseUidXmlHelper( ActionResponseType.ParameterInputResponse, responseData );
			return createResponse;
		}
	}
}
