/*
 * Presents one chart parameter. It subscribes to a data item in the chart's DataItemStore, turns
 * each update into a scaled double and a status, and derives the change state, status text, colors
 * and image from that status. Initialize adds the data item and, once the store reports back,
 * attaches the DataUpdated handler. Uninitialize detaches it and removes the item through the
 * client handle returned when it was added, so it needs a prior Initialize. UpdateParameter
 * refreshes label, visibility, format, unit, handling and scaling factor from a new parameter
 * description, and rescales the last raw value when the factor changes.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Content;

namespace Fdi.Ui.ViewModel.Chart
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    internal class ChartParameterViewModel : ViewModelBase, IChartParameterViewModel, IAsyncInitialization, IAsyncUninitialization
    {
        private readonly IUidRendererState _rendererState;

        private readonly ChartViewModel _chart;

        private readonly string _nodePath;

        private bool _initializationRequested;

        private bool _uninitializationRequested;

        //Status changed?
        private StatusCode _statusCode;

        private string _statusInfo;

        //State changed?
        private ChangeState _changeState;

        private object _changeStateImage;

        //Display Options changed?
        private DisplayOptions _displayOptions;

        /// <summary>
        /// The parameter.
        /// </summary>
        private ParameterT _parameter;

        /// <summary>
        /// Multiplier for raw values. After UpdateParameter it is never 0, NaN or infinite, and it
        /// is 1 when no factor is specified.
        /// </summary>
        private double _scalingFactor;

        // The value is updated by subscribing
        private double _currentValue;
        /// <summary>
        /// Last raw value that converted successfully, kept so that a new scaling factor can be
        /// applied without waiting for fresh data.
        /// </summary>
        private double _currentUnscaledValue;

        private bool _isVisible;

        private string _displayFormat;
        private string _unit;
        private HandlingT _handling;

        private DataItem _dataItem;
        /// <summary>
        /// Handle returned by AddDataItem and used to remove the item; it is null before Initialize
        /// and after Uninitialize.
        /// </summary>
        private uint? _clientHandle;

        internal ChartParameterViewModel(IUidRendererState rendererState, ChartViewModel chart, ParameterT parameter)
            : base(rendererState)
        {
            _rendererState = rendererState;

            _chart = chart;

            _nodePath = parameter.NodePath;

            _initializationRequested = false;
            _uninitializationRequested = false;

            // Runs while _scalingFactor is still 0, so the factor always counts as changed here
            // and Value is set from the initial raw value of 0.
            UpdateParameter(parameter);

            // Set through the property so the change state, status text and image are computed
            // too; this must follow UpdateParameter because the image lookup reads
            // _parameter.Handling.
            StatusCode = StatusCode.Uncertain_InitialValue;
        }

        #region Initialize / Uninitialize

        void IAsyncInitialization.Initialize(Action<Exception> continuation)
        {
            _initializationRequested = true;

            // The handle is stored at once; the result of the subscription arrives later through
            // the callback.
            _clientHandle = _chart.DataItemStore.AddDataItem(_parameter.NodePath, statusCode =>
                ParameterDataItemAdded(statusCode, continuation));
        }

        private void ParameterDataItemAdded(StatusCode statusCode, Action<Exception> continuation)
        {
            Exception result = null;
            // A bad status yields an error for the continuation, but the handler is still attached
            // if the store holds the item.
            if (!statusCode.IsGood())
                result = new Exception("Failed to subscribe for chart parameter " + _nodePath);

            // The item is looked up by node path, not by client handle; if it is missing, no
            // handler is attached and an error is reported.
            _dataItem = _chart.DataItemStore[_nodePath];
            if (_dataItem == null)
            {
                continuation.Invoke(new Exception("Failed to subscribe for chart parameter " + _nodePath));
                return;
            }
            _dataItem.DataUpdated += OnDataUpdated;
            continuation.Invoke(result);
        }

        void IAsyncUninitialization.Uninitialize(Action<Exception> continuation)
        {
            _uninitializationRequested = true;

            // The handler is detached before removal so that no further updates reach this object.
            if (_dataItem != null)
                _dataItem.DataUpdated -= OnDataUpdated;
            _dataItem = null;

            // Needs a prior Initialize: casting a null handle throws InvalidOperationException.
            _chart.DataItemStore.RemoveDataItem((uint)_clientHandle, statusCode =>
            {
                if (!statusCode.IsGood())
                {
                    continuation.Invoke(new Exception("Failed to unsubscribe for chart parameter " + _nodePath));
                }
                else
                {
                    continuation.Invoke(null);
                }
            });
            // Cleared right after the removal request, without waiting for its callback.
            _clientHandle = null;
        }

        #endregion

        #region Data Updates

        private void OnDataUpdated(object sender, DataUpdateEventArgs args)
        {
            if (args == null)
                return;
            var statusCode = args.StatusCode;

            var parsed2Double = TryParse(args.Value);

            // A non-finite value with a good status is shown as BadOutOfRange. For example, a Good
            // update with a null value gives NaN and becomes BadOutOfRange, while any other status
            // is kept as received.
            if (double.IsNaN(parsed2Double) || double.IsInfinity(parsed2Double))
            {
                switch (statusCode)
                {
                    case StatusCode.Good:
                    case StatusCode.Good_DependentValueChanged:
                    case StatusCode.Good_Edited:
                        {
                            StatusCode = StatusCode.BadOutOfRange;
                            break;
                        }
                    default:
                        StatusCode = statusCode;
                        break;
                }
            }
            else
            {
                StatusCode = statusCode;
            }

            // Assigned even when NaN; since NaN never equals NaN, each NaN update raises a Value
            // notification.
            Value = parsed2Double;
        }

        private double TryParse(DataValue dataValue)
        {
            // A missing value gives NaN and leaves _currentUnscaledValue unchanged.
            if (dataValue == null || dataValue.Value == null || dataValue is NullValue)
                return double.NaN;

            try
            {
                // The raw value is stored before scaling: raw 250 with factor 0.1 returns 25. If
                // conversion fails, the previous raw value is kept.
                _currentUnscaledValue = Convert.ToDouble(dataValue.Value);
                return _currentUnscaledValue * _scalingFactor;
            }
            catch (Exception)
            {
                Trace(TraceEventTypes.Error, "Invalid value received for chart data. Received value:" + dataValue);
                return double.NaN;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Updates the UID parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        internal void UpdateParameter(ParameterT parameter)
        {
            base.Update(parameter);

            _parameter = parameter;

            Label = parameter.Label;
            Help = parameter.Help;
            // The parameter is visible unless its visibility is specified and false.
            IsVisible = !parameter.VisibilitySpecified || parameter.Visibility;
            DisplayFormat = parameter.DisplayFormat;
            Unit = parameter.Unit;
            Handling = parameter.Handling;

            // Unspecified, zero, NaN or infinite factors fall back to 1, so scaling can never wipe
            // out or corrupt values.
            var scalingFactor = (parameter.ScalingFactorSpecified && parameter.ScalingFactor != 0d &&
                                 !double.IsNaN(parameter.ScalingFactor) && !double.IsInfinity(parameter.ScalingFactor))
                ? parameter.ScalingFactor
                : 1;

            if (_scalingFactor != scalingFactor)
            {
                _scalingFactor = scalingFactor;
                // The stored raw value is rescaled at once: raw 250 with the factor changing from
                // 1 to 0.1 turns Value into 25.
                Value = _currentUnscaledValue * scalingFactor;
            }
        }
        #endregion

        #region Public properties
        public ParameterT UidParameter 
        {
            get
            {
                return _parameter;
            }
        }

        public string NodePath
        {
            get
            {
                return _nodePath;
            }
        }


        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            private set
            {
                if (_isVisible == value)
                    return;

                _isVisible = value;
                OnPropertyChanged("IsVisible");
                // Visibility is derived from IsVisible, so both are notified.
                OnPropertyChanged("Visibility");
            }
        }

        public Visibility Visibility
        {
            get
            {
                return IsVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string DisplayFormat
        {
            get
            {
                return _displayFormat;
            }

            private set
            {
                if (_displayFormat == value)
                {
                    return;
                }
                _displayFormat = value;
                OnPropertyChanged("DisplayFormat");
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }
            private set
            {
                if (_unit == value)
                {
                    return;
                }
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        public HandlingT Handling
        {
            get
            {
                return _handling;
            }

            private set
            {
                if (value == _handling)
                {
                    return;
                }
                _handling = value;
                OnPropertyChanged("Handling");
            }
        }

        public double Value
        {
            get
            {
                return _currentValue;
            }

            private set
            {
                if (_currentValue == value)
                {
                    return;
                }
                _currentValue = value;
                OnPropertyChanged("Value");
            }
        }

        public StatusCode StatusCode
        {
            get
            {
                return _statusCode;
            }

            private set
            {
                if (_statusCode == value)
                {
                    return;
                }
                _statusCode = value;
                // ChangeState is updated before the image refresh below, because the image is
                // looked up from ChangeState.
                ChangeState = ParameterViewModelBase.ChangeStateFromStatusCode(_statusCode);
                StatusInfo = ParameterViewModelBase.StatusInfoFromStatusCode(_statusCode, LocalizedResources, _rendererState);
                OnPropertyChanged("StatusCode");
                // The tooltip text and colors are computed when read, so they only need
                // notifications here.
                OnPropertyChanged("ChangeStateToolTipText");
                OnPropertyChanged("ChangeStateToolTipTextColor");
                OnPropertyChanged("ChangeStateColor");
                UpdateChangeStateImageIfRequired();
            }
        }

        /// <summary>
        /// Return the status information for the parameter as a text
        /// </summary>
        public string StatusInfo
        {
            get
            {
                return _statusInfo;
            }
            private set
            {
                // No equality check, so a notification is raised each time the status code
                // changes.
                _statusInfo = value;
                OnPropertyChanged("StatusInfo");
            }
        }

        #region Change State

        public ChangeState ChangeState
        {
            get
            {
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

        public string ChangeStateToolTipText
        {
            get
            {
                return ParameterViewModelBase.GetChangeStateToolTipText(_changeState, _statusCode, _parameter.Handling, _displayOptions, LocalizedResources, _rendererState);
            }
        }

        public Brush ChangeStateToolTipTextColor
        {
            get
            {
                return ParameterViewModelBase.GetChangeStateToolTipTextColor(_changeState, _statusCode, _parameter.Handling, _displayOptions);
            }
        }

        public Brush ChangeStateColor
        {
            get
            {
                return ParameterViewModelBase.GetChangeStateColor(_changeState, _statusCode, _parameter.Handling, _displayOptions);
            }
        }

        public object ChangeStateImage
        {
            get
            {
                return _changeStateImage;
            }
            set
            {
                // The image may only be set on the owning thread.
                OwnerThread.VerifyAccess();
                _changeStateImage = value;
                OnPropertyChanged("ChangeStateImage");
            }
        }

        #endregion

        #region Display Options

        public DisplayOptions DisplayOptions
        {
            get
            {
                return _displayOptions;
            }

            set
            {
                OwnerThread.VerifyAccess();
                if (_displayOptions == value)
                {
                    return;
                }
                _displayOptions = value;
                // The image is recomputed before DisplayOptions is announced.
                UpdateChangeStateImageIfRequired();
                OnPropertyChanged("DisplayOptions");
            }
        }

        private void UpdateChangeStateImageIfRequired()
        {
            // Update the change state image (if required)
            if (!DisplayOptions.HasFlag(ViewModel.DisplayOptions.UseCustomChangeStateImage))
            {
                // Only the built-in image is computed; when the custom-image flag is set, the
                // image is left as set from outside.
                ChangeStateImage = ParameterViewModelBase.GetChangeStateImage(ChangeState, _statusCode, _parameter.Handling, LocalizedResources);
            }
        }

        #endregion

        #endregion
    }
}
