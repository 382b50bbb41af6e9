/*
 * Wraps one chart axis description, exposing its label with unit, whether its scaling is linear, a
 * numeric range taken from its minimum and maximum values, and a view range that the user can
 * change. The constructor calls Update, which is also used later to refresh from a new axis
 * description; Update raises change notifications for the label, units, scaling and range.
 * WriteViewMinViewMax pushes the view range back to the device as a chain of asynchronous steps.
 * Write asks for a device lock, InitLockCompleted moves to the dispatcher and starts the write,
 * and WriteCompleted ends the write and releases the lock. _deviceIsLocked, shared across these
 * steps, decides whether a failure or a completed write must release the lock, and each failure
 * path reports a status, shows a message box and calls the continuation with false.
 */
using System;
using Fdi.Ui.DataModel;
using Fdi.DeviceAccess;
using Fdi.DataTypes;
using Fdi.Ui.Presentation;
using Fdi.Frame;

namespace Fdi.Ui.ViewModel.Chart
{
    internal sealed class AxisViewModel : ViewModelBase, IAxisViewModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// Latest axis passed to Update; it is null only before the first Update, which is how
        /// Update detects the first call.
        /// </summary>
        private AxisT _axis;

        private readonly DeviceContext _deviceContext;
        private readonly IUidRendererState _rendererState;
        private readonly NodeSpecifier _deviceNodeSpecifier;
        /// <summary>
        /// Set once the lock is acquired and cleared just before the exit-lock request, so a lock
        /// is released at most once.
        /// </summary>
        private bool _deviceIsLocked;

        private readonly string _name;
        private string _axisLabel;

        private double? _minimum;
        private double? _maximum;

        private double? _viewMin;
        private double? _viewMax;
        /// <summary>
        /// Dirty flag, set when ViewMin or ViewMax actually change and cleared when a write starts;
        /// while it is false, WriteViewMinViewMax writes nothing.
        /// </summary>
        private bool _writeViewMinViewMaxValues;

        #endregion

        #region Constructor

        internal AxisViewModel(IUidRendererState rendererState, DeviceContext deviceContext, AxisT axis)
            : base(rendererState)
        {
            _rendererState = rendererState;
            _name = axis.Name;
            _deviceContext = deviceContext;
            // The lock is requested for this specifier with an empty node path; the online flag
            // follows the renderer context.
            _deviceNodeSpecifier = new NodeSpecifier(string.Empty, rendererState.Context == Dtm.Ui.Context.Online);

            Update(axis);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Updates the uid axis.
        /// </summary>
        /// <param name="axis">The uid axis.</param>
        internal void Update(AxisT axis)
        {
            base.Update(axis);

            // Computed before _axis is replaced because it compares the old scaling with the new
            // one; on the first call it is true, so Linear is announced initially.
            var scalingChanged = _axis == null || _axis.Scaling != axis.Scaling;

            _axis = axis;

            // For example, label "Pressure" with unit "bar" gives "Pressure [bar]", and an empty
            // unit gives just "Pressure".
            AxisLabel = axis.Label + (string.IsNullOrEmpty(axis.Unit) ? string.Empty : " [" + axis.Unit + "]");

            // Units reads _axis directly, so its notification is raised on every update.
            OnPropertyChanged("Units");

            if (scalingChanged)
            {
                OnPropertyChanged("Linear");
            }

            // If either bound is missing, the range is cleared as a whole.
            if ((axis.MaximumValue == null) || (axis.MinimumValue == null))
            {
                Maximum = null;
                Minimum = null;
            }
            else
            {
                var max = Variant2Double(axis.MaximumValue);
                var min = Variant2Double(axis.MinimumValue);

                // Equal bounds give no usable range and are treated like missing ones: min 5 and
                // max 5 set both properties to null.
                if (min != max)
                {
                    Maximum = max;
                    Minimum = min;
                }
                else
                {
                    Maximum = null;
                    Minimum = null;
                }
            }
        }

        #endregion

        #region Public properties

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public double? Minimum
        {
            get
            {
                return _minimum;
            }

            private set
            {
                // With nullable operands, null against a number counts as a change, and null
                // against null does not.
                if (value != _minimum)
                {
                    _minimum = value;
                    OnPropertyChanged("Minimum");
                }
            }
        }

        public double? Maximum
        {
            get
            {
                return _maximum;
            }

            private set
            {
                if (value != _maximum)
                {
                    _maximum = value;
                    OnPropertyChanged("Maximum");
                }
            }
        }

        public double? ViewMin
        {
            get
            {
                return _viewMin;
            }

            set
            {
                if (value != _viewMin)
                {
                    // The write is marked as pending only on a real change, so setting the same
                    // value again does not cause a device write.
                    _writeViewMinViewMaxValues = true;
                    _viewMin = value;
                    OnPropertyChanged("ViewMin");
                }
            }
        }

        public double? ViewMax
        {
            get
            {
                return _viewMax;
            }

            set
            {
                if (value != _viewMax)
                {
                    _writeViewMinViewMaxValues = true;
                    _viewMax = value;
                    OnPropertyChanged("ViewMax");
                }
            }
        }

        public string AxisLabel
        {
            get
            {
                return _axisLabel;
            }

            set
            {
                if (_axisLabel == value)
                {
                    return;
                }
                _axisLabel = value;
                OnPropertyChanged("AxisLabel");
            }
        }

        public string Units
        {
            get
            {
                return _axis.Unit;
            }
        }

        public bool Linear
        {
            get
            {
                return _axis.Scaling == ScalingT.Linear;
            }
        }

        #endregion

        #region Write view min / view max
        internal void WriteViewMinViewMax(Action continuation)
        {
            // When there is no displayed range or neither node path is set, nothing is written,
            // but the continuation still runs so the caller can go on.
            if ((_axis.DisplayedRange == null) ||
                ((string.IsNullOrEmpty(_axis.DisplayedRange.NodePathViewMaximum)) && (string.IsNullOrEmpty(_axis.DisplayedRange.NodePathViewMinimum))))
            {
                continuation.Invoke();
                return;
            }
            if (!_writeViewMinViewMaxValues)
            {
                continuation.Invoke();
                return;
            }
            if (!_viewMin.HasValue && !_viewMax.HasValue)
            {
                continuation.Invoke();
                return;
            }
            // An inverted range is never written: ViewMin 10 with ViewMax 5 is skipped. The dirty
            // flag stays set, so a later call tries again.
            if (_viewMin > _viewMax && _viewMin.HasValue && _viewMax.HasValue)
            {
                // Don't write invalid values
                continuation.Invoke();
                return;
            }
            // Cleared before the asynchronous write starts, so a failed write is not retried until
            // a view value changes again.
            _writeViewMinViewMaxValues = false;

            var writeSpecifiers = new FdiList<WriteSpecifier>();

            // Each bound is written only if both its node path and its value exist, so the list
            // holds one or two entries, maximum first.
            if (!string.IsNullOrEmpty(_axis.DisplayedRange.NodePathViewMaximum) && _viewMax.HasValue)
            {
                var nodeSpecifier = new NodeSpecifier(_axis.DisplayedRange.NodePathViewMaximum, _rendererState.Context == Dtm.Ui.Context.Online);
                var value = new DoubleValue(_viewMax.Value);

                writeSpecifiers.Add(new WriteSpecifier(nodeSpecifier, value));
            }
            if (!string.IsNullOrEmpty(_axis.DisplayedRange.NodePathViewMinimum) && _viewMin.HasValue)
            {
                var nodeSpecifier = new NodeSpecifier(_axis.DisplayedRange.NodePathViewMinimum, _rendererState.Context == Dtm.Ui.Context.Online);
                var value = new DoubleValue(_viewMin.Value);

                writeSpecifiers.Add(new WriteSpecifier(nodeSpecifier, value));
            }

            // The success flag is discarded; the caller's continuation runs the same way after
            // success or failure.
            Write(writeSpecifiers, succeded => continuation.Invoke());
        }

        private void Write(FdiList<WriteSpecifier> writeSpecifiers, Action<bool> continuation)
        {
            try
            {
                _rendererState.ShowStatus(StatusCode.CompletingModification, _axis.Label);

                // The callback may run on any thread, so InitLockCompleted moves the rest of the
                // work to the dispatcher.
                _deviceContext.EditContext.AccessControl.BeginInitLock(_deviceNodeSpecifier, null, ar => InitLockCompleted(ar, writeSpecifiers, continuation), null);
            }
            catch (Exception e)
            {
                // A failure here happens before any lock is held, so the cleanup below finds
                // _deviceIsLocked false and sends no exit-lock request.
                TraceError("Completing modification failed: Waveform " + _axis.Name + ". Exception: " + e.Message);
                _rendererState.ShowStatus(StatusCode.FailedToAcquireLock, _axis.Name);
                _rendererState.ShowMessageBox(MessageBoxKind.FailedToAcquireLock);
                CompletingModificationFailed();
                continuation.Invoke(false);
            }
        }

        private void InitLockCompleted(IAsyncResult result, FdiList<WriteSpecifier> writeSpecifiers, Action<bool> continuation)
        {
            // Status, message boxes and the continuation are all run on the dispatcher thread.
            _rendererState.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        try
                        {
                            _deviceContext.EditContext.AccessControl.EndInitLock(result);
                        }
                        catch (Exception)
                        {
                            _rendererState.ShowStatus(StatusCode.FailedToAcquireLock, _axis.Name);
                            _rendererState.ShowMessageBox(MessageBoxKind.FailedToAcquireLock);
                            CompletingModificationFailed();
                            continuation.Invoke(false);
                            return;
                        }

                        try
                        {
                            // Marked before BeginWrite, so any failure from here on also releases
                            // the lock.
                            _deviceIsLocked = true;

                            _deviceContext.EditContext.DeviceModel.BeginWrite(
                                writeSpecifiers,
                                true,
                                ar => WriteCompleted(ar, continuation), null);
                        }
                        catch (Exception)
                        {
                            _rendererState.ShowStatus(StatusCode.WritingParameterToServerFailed, _axis.Name);
                            _rendererState.ShowMessageBox(MessageBoxKind.FailedToWriteZoomingValues, _axis.Name);
                            CompletingModificationFailed();
                            continuation.Invoke(false);
                        }
                    }));
        }

        private void WriteCompleted(IAsyncResult result, Action<bool> continuation)
        {
            _rendererState.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        try
                        {
                            _deviceContext.EditContext.DeviceModel.EndWrite(result);
                            _rendererState.ShowStatus(StatusCode.None);

                            // The lock is released after a successful write, before the caller's
                            // continuation runs.
                            UnlockDeviceIfLocked();

                            continuation.Invoke(true);
                        }
                        catch (Exception)
                        {
                            _rendererState.ShowStatus(StatusCode.WritingParameterToServerFailed, _axis.Name);
                            _rendererState.ShowMessageBox(MessageBoxKind.FailedToWriteZoomingValues, _axis.Name);
                            CompletingModificationFailed();
                            continuation.Invoke(false);
                        }
                    }));
        }

        /// <summary>
        /// Shared cleanup for every failure path; it only releases a lock if one is held.
        /// </summary>
        private void CompletingModificationFailed()
        {
            UnlockDeviceIfLocked();
        }

        private void UnlockDeviceIfLocked()
        {
            if (!_deviceIsLocked)
            {
                return;
            }
            try
            {
                // Cleared before the request, so even if exiting the lock fails, a later call will
                // not try to exit again.
                _deviceIsLocked = false;

                _deviceContext.EditContext.AccessControl.BeginExitLock(_deviceNodeSpecifier, ar => _rendererState.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        _deviceContext.EditContext.AccessControl.EndExitLock(ar);
                    }
                    catch (Exception exception)
                    {
                        // Failures to exit the lock are reported through the unhandled-exception
                        // event instead of being thrown on the dispatcher.
                        _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(exception, false));
                    }
                })), null);
            }
            catch (Exception e)
            {
                _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(e, false));
            }
        }

        private void TraceError(string message)
        {
            // Traces with an empty category string at error level.
            Trace(TraceEventTypes.Error, string.Empty, message);
        }

        #endregion
    }
}
