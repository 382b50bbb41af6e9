namespace Fdi.Ui.ViewModel
{
	using StatusCode = Fdi.DeviceAccess.StatusCode;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Threading;
	using System.Diagnostics;
	using Fdi.Ui.Presentation;
	using Fdi.Ui.View;
	using Fdi.DeviceAccess;
	using Fdi.Ui.DataModel;
	using Fdi.Ui.ViewModel.Content;

	/// <summary>
	/// Holds the change state of one value for binding. The getters check the dispatcher, so the UI
	/// thread that owns the renderer state must read and write them.
	/// </summary>
	internal class ChangeStateInfo : IChangeStateInfo, INotifyPropertyChanged
    {
		private readonly LocalizedResources _localizedResources;
		private readonly IUidRendererState _rendererState;
		private readonly Dispatcher _dispatcher;

		private string _statusInfo;
		private StatusCode _statusCode;
		private ChangeState _changeState;
		private object _changeStateImage;
		private DisplayOptions _displayOptions;

		public ChangeStateInfo(IUidRendererState rendererState)
		{
			_rendererState = rendererState;
			_dispatcher = _rendererState.Dispatcher;
            _localizedResources = _rendererState.LocalizedResources;
            // This goes through the setter, so ChangeState, StatusInfo and the image are derived
            // from the start code. That only happens when the code differs from the field's
            // default value, because the setter returns early when nothing changes.
            StatusCode = StatusCode.Uncertain_InitialValue;
        }

		/// <summary>
		/// Gets StatusCode associated with the Value/HandlingInfo member of the
		/// <see cref="ParameterViewModelBase"/>.
		/// </summary>
		/// <seealso cref="ChangeState"/>
		public StatusCode StatusCode
		{
			get
			{
				// VerifyAccess throws InvalidOperationException when this is called from a thread
				// other than the renderer's dispatcher thread.
				_dispatcher.VerifyAccess();
				return _statusCode;
			}

			internal set
			{
				// Setting the same code again raises no notifications and leaves a custom image
				// untouched.
				if (_statusCode == value)
				{
					return;
				}

				_statusCode = value;
                // ChangeState and StatusInfo must be updated before the notifications and the
                // image update, because the computed tooltip, colour and image members read
                // _changeState.
                ChangeState = ParameterViewModelBase.ChangeStateFromStatusCode(_statusCode);
                StatusInfo = ParameterViewModelBase.StatusInfoFromStatusCode(_statusCode, _localizedResources, _rendererState);
                OnPropertyChanged("StatusCode");
				// These three members have no setters and are computed from _changeState,
				// _statusCode and _displayOptions, so their change is announced here.
				OnPropertyChanged("ChangeStateToolTipText");
				OnPropertyChanged("ChangeStateToolTipTextColor");
				OnPropertyChanged("ChangeStateColor");

				UpdateChangeStateImageIfRequired();
			}
		}

		/// <summary>
		/// Gets Description String from <see cref="StatusCode"/>.
		/// </summary>
		public string StatusInfo
		{
			get
			{
				_dispatcher.VerifyAccess();
				return _statusInfo;
			}

			private set
			{
				_statusInfo = value;
				OnPropertyChanged("StatusInfo");
			}
		}

		/// <summary>
		/// Gets the <see cref="ChangeState"/> of the View Model associated with
		/// <see cref="IChangeStateInfo"/>.
		/// </summary>
		public ChangeState ChangeState
		{
			get
			{
				_dispatcher.VerifyAccess();
				return _changeState;
			}

			private set
			{
				if (_changeState == value)
				{
					return;
				}

				_changeState = value;
				OnPropertyChanged("ChangeState");
            }
		}

		/// <summary>
		/// Gets the ChangeState description associated with the View Model associated with
		/// <see cref="IChangeStateInfo"/>. The value depends mostly on the
		/// <see cref="ChangeState"/>. However Error view may require a different ChangeState description.
		/// </summary>
		public string ChangeStateToolTipText
		{
			// Always uses HandlingT.rw, so the result depends only on change state, status code
			// and display options.
			get { return ParameterViewModelBase.GetChangeStateToolTipText(_changeState, _statusCode, HandlingT.rw, _displayOptions, _localizedResources, _rendererState); }
		}

		/// <summary>
		/// Gets the Text color to be used for <see cref="ChangeStateToolTipText"/>.
		/// </summary>
		public Brush ChangeStateToolTipTextColor
		{
			get { return ParameterViewModelBase.GetChangeStateToolTipTextColor(_changeState, _statusCode, HandlingT.rw, _displayOptions); }
		}

		/// <summary>
		/// Gets an alternate color to represent the <see cref="ChangeState"/> in background.
		/// </summary>
		public Brush ChangeStateColor
		{
			get { return ParameterViewModelBase.GetChangeStateColor(_changeState, _statusCode, HandlingT.rw, _displayOptions); }
		}

		/// <summary>
		/// Gets an alternate image to represent the <see cref="ChangeState"/>.
		/// </summary>
		public object ChangeStateImage
		{
			// Unlike the other getters, this one does not check the dispatcher. Only the setter
			// does.
			get { return _changeStateImage; }
			set
			{
				_dispatcher.VerifyAccess();
				_changeStateImage = value;
				OnPropertyChanged("ChangeStateImage");
			}
		}

		/// <summary>
		/// <see cref="DisplayOptions"/>
		/// </summary>
		public DisplayOptions DisplayOptions
		{
			get
			{
				return _displayOptions;
			}
			set
			{
				_dispatcher.VerifyAccess();
				if (_displayOptions == value)
				{
					return;
				}

				_displayOptions = value;
				// The image is refreshed before DisplayOptions is announced, so listeners reacting
				// to the options change already see the matching image.
				UpdateChangeStateImageIfRequired();
				OnPropertyChanged("DisplayOptions");
			}
		}

		private void UpdateChangeStateImageIfRequired()
		{
			// When UseCustomChangeStateImage is set, the image is left as assigned from outside
			// and is not overwritten when the status changes.
			if (!DisplayOptions.HasFlag(DisplayOptions.UseCustomChangeStateImage))
			{
				ChangeStateImage = ParameterViewModelBase.GetChangeStateImage(_changeState, _statusCode, HandlingT.rw, _localizedResources);
			}
		}

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Raised when a property on this object has a new value.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises this object's PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The property that has a new value.</param>
		private void OnPropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}

			// In a DEBUG build this runs after the handlers. In other builds the call is removed.
			this.VerifyPropertyName(propertyName);
		}

		/// <summary>
		/// Looks up the public property with the specified name on this object.
		/// This method does not exist in a Release build.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		private void VerifyPropertyName(string propertyName)
		{
			// Look up the property name among the real,
			// public, instance properties on this object.
			_ = TypeDescriptor.GetProperties(this)[propertyName];
        }

		#endregion // INotifyPropertyChanged Members
	}
}
