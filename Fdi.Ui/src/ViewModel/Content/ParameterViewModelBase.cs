/*
 * Backs one device parameter in a rendered layout: it registers a data item for the parameter's
 * node path, turns server values and status codes into bindable display state such as status text,
 * change-state brush, icon and enabled flag, and runs a staged edit. The static factory picks a
 * concrete subclass from the UI template type, and subclasses receive server values through
 * ValueUpdatedByServer. An edit runs PrepareModification, optional pre-edit actions,
 * CompleteModification, lock, write, optional post-edit actions and unlock, with ModificationState
 * gating each step. A doomed flag, set when layout data does not fit, forces read-only display
 * with a bad status.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    using ResourceKey = Fdi.Ui.View.ResourceKey;
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    /// <summary>
    /// Abstract base for all parameter view models; concrete types are only created through
    /// CreateParameterViewModel and must implement ValueUpdatedByServer to show values pushed from
    /// the server.
    /// </summary>
    internal abstract class ParameterViewModelBase: ViewModelBase,
        IParameterViewModelBase
    {
        #region Fields
        /// <summary>
        /// Built with an empty path and the online flag of the renderer context; it is used only as
        /// the target of BeginInitLock and BeginExitLock, while the write itself targets the data
        /// item's own node path.
        /// </summary>
        private readonly NodeSpecifier _deviceNodeSpecifier;
        private readonly IUidRendererState _rendererState;
        private readonly DeviceContext _deviceContext;
        private readonly IEditContext _editContext;
        /// <summary>
        /// Node path captured at construction; later layout updates must carry this same path or
        /// the view model is doomed.
        /// </summary>
        private readonly string _nodePath;
        /// <summary>
        /// Template type fixed at construction; ValidateLayoutUpdate rejects any later layout whose
        /// template type differs.
        /// </summary>
        private readonly UiTemplateType _uiTemplateType;
        private readonly LayoutViewModelBase _parentLayoutViewModel;
        private readonly UidLayoutContext _layoutContext;
        /// <summary>
        /// When true the view model serves a parameter input request: PrepareModification skips its
        /// state checks and pre-edit actions, and the global UI enablement and post-edit failure
        /// message box are left alone.
        /// </summary>
        private readonly bool _isParameterInputRequest;
        private ParameterT _uidParameter;
        /// <summary>
        /// Handle returned by AddDataItem. It stays null when the view model is doomed, is cleared
        /// when the store has no item for the node path, and is cleared again after removal, so
        /// UninitializeViewModel only calls RemoveDataItem while it holds a value.
        /// </summary>
        private uint? _clientHandle;
        /// <summary>
        /// Set by DataItemAdded from the store and cleared during teardown; the write in
        /// InitLockCompleted reads its NodePath.
        /// </summary>
        private DataItem _dataItem;
        private readonly DataType _fdiDataType;
        /// <summary>
        /// Set only inside the dispatcher callback that subscribes to DataUpdated, so teardown
        /// unsubscribes only when that subscription really happened.
        /// </summary>
        private bool _dataUpdateHandlerRegistered;
        /// <summary>
        /// Once true it is never reset: layout updates are ignored, CompleteModification refuses to
        /// run and no data item is registered if it is set during construction.
        /// </summary>
        private bool _doomed;
        private ModificationState _modificationState;
        private ModificationFailure _modificationFailure;
        private ChangeState _changeState;
        private StatusCode _statusCode;
        private string _statusInfo = string.Empty;
        private bool _isVisible;
        private int _templateSize;
        /// <summary>
        /// Starts read-only; the constructor sets it to read-only again after applying the layout,
        /// and DataItemAdded later copies the parameter's handling, so editing stays disabled until
        /// the data item exists.
        /// </summary>
        private HandlingT _handling;
        private object _changeStateImage;
        private DisplayOptions _displayOptions;
        private bool _isFocused;
        /// <summary>
        /// Set in Dispose even when teardown is deferred because a write is completing;
        /// UninitiaizeIfRequested checks it at the end of the write chain to finish the teardown.
        /// </summary>
        private bool _disposed;

        #endregion Fields
        #region Constructors

        static ParameterViewModelBase()
        {
        }

        /// <summary>
        /// Field order matters here: the parent, renderer state and parameter are stored before
        /// Update runs, because Update sets Handling, which calls UpdateIsEnabled and reads Class,
        /// the parent's Access and AggregatedReview.
        /// </summary>
        protected ParameterViewModelBase(ParameterT uidParameter, DeviceContext deviceContext,
            LayoutViewModelBase parentLayoutViewModel, IUidRendererState rendererState, bool isParameterInputRequest)
            : base(rendererState)
        {
            _deviceNodeSpecifier = new NodeSpecifier(string.Empty, rendererState.Context == Context.Online);
            _deviceContext = deviceContext;
            _parentLayoutViewModel = parentLayoutViewModel;
            _editContext = deviceContext.EditContext;
            _rendererState = rendererState;
            _uidParameter = uidParameter;
            _isParameterInputRequest = isParameterInputRequest;

            // Lets the view model re-evaluate IsEnabled when the renderer's Specialist flag
            // changes; removed again in UninitializeViewModel.
            _rendererState.PropertyChanged += OnRenderStatePropertyChanged;

            if (parentLayoutViewModel != null)
            {
                // Two separate handlers are attached to the same parent event:
                // OnParentPropertyChanged reacts to Access and OnParentLayoutPropertyChanged
                // reacts to AggregatedReview; both are detached in UninitializeViewModel.
                parentLayoutViewModel.PropertyChanged += OnParentPropertyChanged;
                parentLayoutViewModel.RegisterChangeState(this);
                parentLayoutViewModel.PropertyChanged += OnParentLayoutPropertyChanged;
                _layoutContext = parentLayoutViewModel.LayoutContext;
            }
            else
            {
                // Without a parent layout a fresh context is built from fixed values; with a
                // parent the parent's context object is shared.
                _layoutContext = new UidLayoutContext(0, true, false, false, true);
            }

            _doomed = false;
            _modificationFailure = ModificationFailure.None;
            _modificationState = ModificationState.None;
            _changeState = ChangeState.NotModified;
            // Template size, UI template type and FDI data type are all derived from the same
            // parameter here and compared against later layout updates in ValidateLayoutUpdate.
            _templateSize = ParameterTypeParser.GetTempalateSize(uidParameter);
            _uiTemplateType = ParameterTypeParser.GetUiTemplateType(uidParameter.UITemplate);
            _fdiDataType = ParameterTypeParser.GetFdiDataType(uidParameter);
            // An unknown data type or a missing template item means the parameter cannot be shown
            // or written, so it is doomed before any data item is requested.
            if (FdiDataType == DataType.Unknown ||
                uidParameter.UITemplate == null ||
                uidParameter.UITemplate.Item == null)
            {
                Trace(TraceEventTypes.Error, "parameter with unexpected uitemplate:" + uidParameter.UITemplate);
                SetDoomed();
            }

            _nodePath = uidParameter.NodePath;
            // Calls the private Update(ParameterT) overload directly, so the constructor's own
            // parameter skips ValidateLayoutUpdate; the checks above cover it instead.
            Update(uidParameter);
            Label = uidParameter.Label;
            Help = uidParameter.Help;

            // Overrides the handling Update just applied, keeping the control read-only until
            // DataItemAdded confirms the data item and copies the real handling.
            _handling = HandlingT.ro;
            _dataItem = null;
            _dataUpdateHandlerRegistered = false;

            if (!_doomed)
            {
                // DataItemAdded is passed as the completion callback; it looks the item up in the
                // store by node path rather than using this handle.
                _clientHandle = deviceContext.DataItemStore.AddDataItem(uidParameter.NodePath, DataItemAdded);
                // Until the first server value arrives the status is UncertainInitialValue, which
                // ChangeStateFromStatusCode maps to Warning, so a new control shows the warning
                // brush and icon.
                StatusCode = SharedConstants.StatusCode_UncertainInitialValue;
            }

            // These fields are declared further down the class; they are reset here so no lock is
            // assumed and no server value is compared before data arrives.
            _deviceIsLocked = false;
            _serverValue = null;
        }

        #endregion Constructors
        #region Methods
        /// <summary>
        /// Completion of AddDataItem. A disposed view model ignores it. Otherwise it fetches the
        /// data item, enables editing by copying the parameter's handling and schedules the
        /// DataUpdated subscription on the renderer dispatcher.
        /// </summary>
        private void DataItemAdded(StatusCode statusCode)
        {
            if (_disposed)
            {
                return;
            }

            // if statusCode is an error, we want to communicate this to the user.
            if (!statusCode.IsGood())
            {
                // Keeping the failure in _serverStatuCode means a later UndoChanges, which finds
                // no server value yet, shows this failure again instead of the initial uncertain
                // status.
                _serverStatuCode = statusCode;
                StatusCode = _serverStatuCode;
            }

            // If the store has no item for the node path the handle is dropped, so teardown will
            // not try to remove it and the control stays read-only.
            _dataItem = _deviceContext.DataItemStore[_uidParameter.NodePath];
            if (_dataItem == null)
            {
                _clientHandle = null;
                return;
            }

            Handling = _uidParameter.Handling;
            // The null check inside the queued action covers teardown running between scheduling
            // and execution, because UninitializeViewModel clears _dataItem.
            _rendererState.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    if (_dataItem == null)
                    {
                        return;
                    }

                    _dataItem.DataUpdated += OnDataUpdated;
                    _dataUpdateHandlerRegistered = true;
                }));
        }

        /// <summary>
        /// Chooses the concrete view model from the UI template type and returns null for unknown
        /// types, so callers must handle a null result. Subclass constructors may still mark the
        /// instance doomed; the factory does not check that.
        /// </summary>
        internal static ParameterViewModelBase CreateParameterViewModel(IUidRendererState rendererState,
            DeviceContext deviceContext,
            ParameterT uidParameter, LayoutViewModelBase parentLayoutViewModel, bool isParameterInputRequest = false)
        {
            UiTemplateType uiTemplateType = ParameterTypeParser.GetUiTemplateType(uidParameter.UITemplate);

            switch (uiTemplateType)
            {
                case UiTemplateType.Enumeration:
                    return new EnumerationViewModel(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest);

                case UiTemplateType.BitEnumeration:
                    return new BitEnumerationViewModel(uidParameter, deviceContext, parentLayoutViewModel, rendererState, isParameterInputRequest);

                case UiTemplateType.Date:
                case UiTemplateType.DateTime:
                case UiTemplateType.Time:
                    return new DateTimeParameterViewModel(uidParameter, deviceContext,
                        parentLayoutViewModel, rendererState, isParameterInputRequest);

                case UiTemplateType.Duration:
                    return new UidTimeSpanViewModel(uidParameter, deviceContext,
                        parentLayoutViewModel, rendererState, isParameterInputRequest);

                // TimeValue is split by template size: a size of 4 or less, for example 4, gives a
                // time-span editor, while a size of 8 gives a date-time editor.
                case UiTemplateType.TimeValue:
                    if (ParameterTypeParser.GetTempalateSize(uidParameter) <= 4)
                    {
                        return new UidTimeSpanViewModel(uidParameter, deviceContext,
                            parentLayoutViewModel, rendererState, isParameterInputRequest);
                    }

                    return new DateTimeParameterViewModel(uidParameter, deviceContext,
                        parentLayoutViewModel, rendererState, isParameterInputRequest);

                case UiTemplateType.Boolean:
                    return new BooleanParameterViewModel(uidParameter, deviceContext,
                        parentLayoutViewModel, rendererState, isParameterInputRequest);

                case UiTemplateType.Password:
                case UiTemplateType.Ascii:
                case UiTemplateType.PackedAscii:
                case UiTemplateType.HexDecimal:
                case UiTemplateType.BitString:
                case UiTemplateType.Euc:
                case UiTemplateType.Visible:
                    return new StringParameterViewModel(uidParameter, deviceContext,
                        parentLayoutViewModel, rendererState, isParameterInputRequest);

                case UiTemplateType.Octets:
                    return new OctetParameterViewModel(uidParameter, deviceContext,
                        parentLayoutViewModel, rendererState, isParameterInputRequest);

                case UiTemplateType.SignedInteger:
                case UiTemplateType.UnSignedInteger:
                case UiTemplateType.FloatingPoint:
                case UiTemplateType.Double:
                    return new NumericParameterViewModel(uidParameter, deviceContext,
                        parentLayoutViewModel, rendererState, isParameterInputRequest);

                default:
                    // Unknown template types are reported to both the renderer's trace source,
                    // when one is set, and the global diagnostics trace.
                    string errorMessage = "Unknown UiTemplateType: " + uiTemplateType;
                    if (rendererState.Trace != null)
                    {
                        rendererState.Trace.TraceEvent(TraceEventTypes.Error, string.Empty, errorMessage);
                    }
                    System.Diagnostics.Trace.WriteLine(errorMessage);
                    return null;
            }
        }

        /// <summary>
        /// Teardown is skipped for finalizer calls and deferred while a write is completing; in
        /// that case UninitiaizeIfRequested runs it at the end of the write chain. The flag and
        /// base disposal are in finally so they happen even if teardown throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            try
            {
                if (!disposing)
                {
                    return;
                }

                // Removing the data item while a write is in flight would drop the DataUpdated
                // subscription and handle that the completion path still relies on, so teardown
                // waits for it.
                if (this.ModificationState != ModificationState.CompletingModification)
                {
                    UninitializeViewModel();
                }
            }
            finally
            {
                _disposed = true;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Detaches event handlers and removes the data item from the store. A second call, as can
        /// happen through UninitiaizeIfRequested, finds the handle cleared and returns after the
        /// handler removals.
        /// </summary>
        private void UninitializeViewModel()
        {
            _rendererState.PropertyChanged -= OnRenderStatePropertyChanged;
            if (_parentLayoutViewModel != null)
            {
                _parentLayoutViewModel.PropertyChanged -= OnParentPropertyChanged;
                _parentLayoutViewModel.UnregisterChangeState(this);
                _parentLayoutViewModel.PropertyChanged -= OnParentLayoutPropertyChanged;
            }

            // Without a handle no data item was registered or it was already removed, so there is
            // nothing more to release.
            if (!_clientHandle.HasValue)
            {
                return;
            }

            if (_dataUpdateHandlerRegistered)
            {
                DataItem.DataUpdated -= OnDataUpdated;
                _dataUpdateHandlerRegistered = false;
            }

            // The device context reference is held across the asynchronous removal and released in
            // its callback; a failed removal is only traced.
            _deviceContext.AddReference();
            _deviceContext.DataItemStore.RemoveDataItem(_clientHandle.Value, statusCode =>
            {
                _deviceContext.ReleaseReference();
                if (!statusCode.IsGood())
                {
                    Trace(TraceEventTypes.Error,
                        "Failed to remove data item for parameter {0}. Reason: {1}", _uidParameter.NodePath, statusCode);
                }
            });

            _dataItem = null;
            _clientHandle = null;
        }

        /// <summary>
        /// Finishes a teardown that Dispose deferred; called at every end point of the
        /// CompleteModification chain and does nothing if the view model is not disposed.
        /// </summary>
        private void UninitiaizeIfRequested()
        {
            if (_disposed)
            {
                UninitializeViewModel();
            }
        }

        /// <summary>
        /// When the parent enters aggregated review, a pending edit is discarded by reapplying the
        /// last server value and resetting the modification state; IsEnabled is always recomputed
        /// because review mode disables the control.
        /// </summary>
        private void OnParentLayoutPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.PropertyName == "AggregatedReview")
            {
                if (_parentLayoutViewModel.AggregatedReview &&
                    ModificationState == ModificationState.ModificationPending)
                {
                    UndoChanges();
                    ModificationFailure = ModificationFailure.None;
                    ModificationState = ModificationState.None;
                }

                UpdateIsEnabled();
            }
        }

        /// <summary>
        /// Only the Specialist flag matters here, because UpdateIsEnabled disables specialist-class
        /// parameters when the renderer is not in specialist mode.
        /// </summary>
        private void OnRenderStatePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Specialist")
            {
                UpdateIsEnabled();
            }
        }

        /// <summary>
        /// Applies a new layout only if ValidateLayoutUpdate accepts it, first to this class's own
        /// state and then to the base view model.
        /// </summary>
        internal override void Update(object updatedLayout)
        {
            ParameterT parameter;
            if (!ValidateLayoutUpdate(updatedLayout, out parameter))
            {
                return;
            }

            Update(parameter);
            base.Update(parameter);
        }

        /// <summary>
        /// Accepts a layout update only when it is a ParameterT with a template item and, once a
        /// parameter is known, has the same node path, UI template type and FDI data type. Every
        /// rejection after the doomed check traces the cause and dooms the view model; an already
        /// doomed one returns false without tracing.
        /// </summary>
        protected bool ValidateLayoutUpdate(object updatedLayout, out ParameterT parameter)
        {
            if (_doomed)
            {
                parameter = null;
                return false;
            }

            parameter = updatedLayout as ParameterT;
            if (parameter == null)
            {
                Trace(TraceEventTypes.Error,
                    "Layout update for parameter {0} is of unexpected type {1}. ", _nodePath, updatedLayout.GetType());

                SetDoomed();
                return false;
            }

            if (parameter.UITemplate?.Item == null)
            {
                Trace(TraceEventTypes.Error,
                    "Layout update for parameter with empty uiTemplate.");

                SetDoomed();
                return false;
            }

            // With no current parameter there is nothing to compare identity against, so the
            // update is accepted as is.
            if (_uidParameter == null)
            {
                return true;
            }

            if (parameter.NodePath != _nodePath)
            {
                Trace(TraceEventTypes.Error,
                    "Layout update for parameter with unexpected node path. Expected: {0}, received: {1}", _nodePath, parameter.NodePath);

                SetDoomed();
                return false;
            }

            UiTemplateType uiTemplateType = ParameterTypeParser.GetUiTemplateType(parameter.UITemplate);
            if (_uiTemplateType != uiTemplateType)
            {
                Trace(TraceEventTypes.Error,
                    "Layout update for parameter with unexpected uiTemplate. Expected:{0}, Actual:{1}", _uiTemplateType, uiTemplateType);

                SetDoomed();
                return false;
            }

            if (FdiDataType != ParameterTypeParser.GetFdiDataType(parameter))
            {
                Trace(TraceEventTypes.Error,
                    "Layout update for {0} with unexpected data template.");

                SetDoomed();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes the view model permanently read-only: Handling triggers UpdateIsEnabled, which
        /// disables the control, and the Bad status maps to ChangeState Error with red brushes and
        /// the error icon.
        /// </summary>
        protected void SetDoomed()
        {
            _doomed = true;
            Handling = HandlingT.ro;
            StatusCode = SharedConstants.StatusCode_Bad;
        }

        /// <summary>
        /// Stores the parameter and refreshes visibility and handling, then raises change
        /// notifications for every property derived from the parameter so bindings re-read them.
        /// </summary>
        private void Update(ParameterT parameter)
        {
            _uidParameter = parameter;
            _templateSize = ParameterTypeParser.GetTempalateSize(parameter);
            // An unspecified visibility means visible; only a specified false hides the parameter,
            // and then DisplayValue on the parameter object itself is set to false.
            _isVisible = !parameter.VisibilitySpecified || parameter.Visibility;
            if (!_isVisible)
            {
                parameter.DisplayValue = false;
            }

            Handling = parameter.Handling;
            OnPropertyChanged("Unit");
            OnPropertyChanged("ParameterLabel");
            OnPropertyChanged("IsLabelVisible");
            OnPropertyChanged("LabelVisibility");
            OnPropertyChanged("IsValueVisible");
            OnPropertyChanged("ValueVisibility");
            OnPropertyChanged("IsUnitVisible");
            OnPropertyChanged("UnitVisibility");
            OnPropertyChanged("TemplateSize");
            OnPropertyChanged("Class");
            OnPropertyChanged("IsVisible");
            OnPropertyChanged("Visibility");
        }

        #endregion Methods
        #region Properties

        /// <summary>
        /// Null until DataItemAdded finds the item in the store and again after teardown.
        /// </summary>
        internal DataItem DataItem
        {
            get { return _dataItem; }
        }

        public UidLayoutContext LayoutContext
        {
            get { return _layoutContext; }
        }

        public ILayoutViewModelBase ParentViewModel
        {
            get { return _parentLayoutViewModel; }
        }

        public ParameterT UidParameter
        {
            get { return _uidParameter; }
        }

        public UiTemplateType UiTemplateType
        {
            get { return _uiTemplateType; }
        }

        /// <summary>
        /// Combines label and unit, for example label Pressure and unit bar give "Pressure [bar]";
        /// an empty unit gives the label alone.
        /// </summary>
        public string ParameterLabel
        {
            get { return Label + (string.IsNullOrEmpty(Unit) ? string.Empty : " [" + Unit + "]"); }
        }

        /// <summary>
        /// A missing unit becomes an empty string, so ParameterLabel and UnitVisibility can test it
        /// with IsNullOrEmpty.
        /// </summary>
        public string Unit
        {
            get { return _uidParameter.Unit ?? string.Empty; }
        }

        /// <summary>
        /// Every assignment, even of the same value, raises Handling and recomputes IsEnabled.
        /// </summary>
        public HandlingT Handling
        {
            get { return _handling; }

            private set
            {
                _handling = value;
                OnPropertyChanged("Handling");
                UpdateIsEnabled();
            }
        }

        private bool _isEnabled;
        /// <summary>
        /// Access restriction from the base class overrides the computed value, so the control
        /// reads as disabled whatever UpdateIsEnabled last stored.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (IsAccessRestricted)
                {
                    return false;
                }

                return _isEnabled;
            }

            // IsReadOnly and Background are derived from IsEnabled, so their notifications are
            // raised here too.
            private set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
                OnPropertyChanged("IsReadOnly");
                OnPropertyChanged("Background");
            }
        }

        public bool IsLabelVisible
        {
            get { return UidParameter.DisplayLabel; }
        }

        /// <summary>
        /// Collapsed rather than Hidden, so a hidden label takes no layout space.
        /// </summary>
        public Visibility LabelVisibility
        {
            get
            {
                if (!UidParameter.DisplayLabel)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool IsValueVisible
        {
            get { return UidParameter.DisplayValue; }
        }

        public Visibility ValueVisibility
        {
            get
            {
                if (!UidParameter.DisplayValue)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool IsUnitVisible
        {
            get { return UidParameter.DisplayUnit; }
        }

        /// <summary>
        /// Unlike IsUnitVisible, which only reflects the DisplayUnit flag, this also collapses when
        /// there is no unit text.
        /// </summary>
        public Visibility UnitVisibility
        {
            get
            {
                if (string.IsNullOrEmpty(Unit) || !UidParameter.DisplayUnit)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            // Unlike the layout-driven path in Update, this setter does not touch the parameter's
            // DisplayValue.
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
                OnPropertyChanged("Visibility");
            }
        }

        public Visibility Visibility
        {
            get
            {
                if (!_isVisible)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public int TemplateSize
        {
            get { return _templateSize; }
        }

        /// <summary>
        /// Null when the parameter is missing or its class is not specified, which skips the
        /// specialist check in UpdateIsEnabled.
        /// </summary>
        public ParameterClassT? Class
        {
            get
            {
                if (UidParameter == null || !UidParameter.ClassSpecified)
                {
                    return null;
                }

                return UidParameter.Class;
            }
        }

        public bool IsFocused
        {
            get { return _isFocused; }
            // Changes are guarded by equality; the OnFocusChanged hook runs before the IsFocused
            // notification.
            set
            {
                if (_isFocused == value)
                {
                    return;
                }

                _isFocused = value;
                OnFocusChanged();
                OnPropertyChanged("IsFocused");
            }
        }

        public DataType FdiDataType
        {
            get { return _fdiDataType; }
        }

        /// <summary>
        /// While HideValue is set the getter reports the default status, and that also drives the
        /// change-state visuals computed from this getter.
        /// </summary>
        public StatusCode StatusCode
        {
            get
            {
                if (DisplayOptions.HasFlag(DisplayOptions.HideValue))
                {
                    return default(StatusCode);
                }

                return _statusCode;
            }

            // Setting a new code derives ChangeState and StatusInfo from it and refreshes the
            // tooltip, colors and icon; for example GoodEdited gives Modified, a yellow
            // change-state brush and the modified icon. Setting the same code again does nothing.
            protected set
            {
                if (_statusCode == value)
                {
                    return;
                }

                _statusCode = value;
                ChangeState = ChangeStateFromStatusCode(_statusCode);
                StatusInfo = StatusInfoFromStatusCode(_statusCode);
                OnPropertyChanged("StatusCode");
                OnPropertyChanged("ChangeStateToolTipText");
                OnPropertyChanged("ChangeStateToolTipTextColor");
                OnPropertyChanged("ChangeStateColor");
                UpdateChangeStateImageIfRequired();
            }
        }

        /// <summary>
        /// Reported as NotModified while HideValue is set, regardless of the stored state.
        /// </summary>
        public ChangeState ChangeState
        {
            get
            {
                if (DisplayOptions.HasFlag(DisplayOptions.HideValue))
                {
                    return ChangeState.NotModified;
                }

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
        /// Empty when either HideValue or HideStatusInfo is set.
        /// </summary>
        public string StatusInfo
        {
            get
            {
                if (DisplayOptions.HasFlag(DisplayOptions.HideValue) ||
                    DisplayOptions.HasFlag(DisplayOptions.HideStatusInfo))
                {
                    return string.Empty;
                }

                return _statusInfo;
            }
            protected set
            {
                _statusInfo = value;
                OnPropertyChanged("StatusInfo");
            }
        }

        /// <summary>
        /// Passes the parameter's declared handling rather than _handling, so the write-only
        /// exception applies even while the control is held read-only.
        /// </summary>
        public string ChangeStateToolTipText
        {
            get
            {
                return GetChangeStateToolTipText(ChangeState, StatusCode, UidParameter.Handling, DisplayOptions, LocalizedResources, _rendererState);
            }
        }

        public Brush ChangeStateToolTipTextColor
        {
            get
            {
                return GetChangeStateToolTipTextColor(ChangeState, StatusCode, UidParameter.Handling, DisplayOptions);
            }
        }

        /// <summary>
        /// Reads the _displayOptions field directly; it holds the same value as the DisplayOptions
        /// property.
        /// </summary>
        public Brush ChangeStateColor
        {
            get
            {
                return GetChangeStateColor(ChangeState, StatusCode, UidParameter.Handling, _displayOptions);
            }
        }

        public object ChangeStateImage
        {
            get { return _changeStateImage; }
            // Must be set on the owner thread; because the StatusCode setter assigns it through
            // UpdateChangeStateImageIfRequired, status changes are bound to that thread unless a
            // custom image is used.
            set
            {
                OwnerThread.VerifyAccess();
                _changeStateImage = value;
                OnPropertyChanged("ChangeStateImage");
            }
        }

        /// <summary>
        /// Disabled controls use the system control brush, enabled ones white.
        /// </summary>
        public Brush Background
        {
            get
            {
                if (!IsEnabled)
                {
                    return SystemColors.ControlBrush;
                }

                return Brushes.White;
            }
        }

        public bool IsReadOnly
        {
            get { return !IsEnabled; }
        }

        public DisplayOptions DisplayOptions
        {
            get { return _displayOptions; }
            // Must be set on the owner thread; only a real change refreshes the dependent
            // properties through OnDisplayOptionsChanged.
            set
            {
                OwnerThread.VerifyAccess();
                if (_displayOptions == value)
                {
                    return;
                }

                _displayOptions = value;
                OnDisplayOptionsChanged();
                OnPropertyChanged("DisplayOptions");
            }
        }

        public ModificationFailure ModificationFailure
        {
            get { return _modificationFailure; }
            private set
            {
                if (_modificationFailure == value)
                {
                    return;
                }

                _modificationFailure = value;
                OnPropertyChanged("ModificationFailure");
            }
        }

        public ModificationState ModificationState
        {
            get { return _modificationState; }
            private set
            {
                if (_modificationState == value)
                {
                    return;
                }

                _modificationState = value;
                OnPropertyChanged("ModificationState");
            }
        }

        /// <summary>
        /// True only while ProcessServerValue applies a server value and status, letting subclasses
        /// tell server pushes from user input; PrepareModification rejects calls made while it is
        /// set.
        /// </summary>
        public bool IsUpdatingServerValue { get; internal set;}

        /// <summary>
        /// Lets subclasses see whether the view model was doomed.
        /// </summary>
        protected bool IsDoomed
        {
            get
            {
                return _doomed;
            }
        }

        #endregion Properties
        #region Modification Methods

        /// <summary>
        /// Raised at the start of every PrepareModification call, before any state checks, so
        /// handlers also run for calls that are then rejected.
        /// </summary>
        public event EventHandler PreparingModification;

        /// <summary>
        /// Moves the view model into ModificationPending, running the parameter's pre-edit actions
        /// first if it has any. Rejections and failures never throw: they undo the edit, set
        /// ModificationFailed and pass an exception to the continuation, which defaults to a no-op.
        /// </summary>
        public void PrepareModification(Action<Exception> continuation = null)
        {
            OwnerThread.VerifyAccess();
            if (PreparingModification != null)
            {
                PreparingModification(this, EventArgs.Empty);
            }

            if (continuation == null)
            {
                continuation = delegate{};
            }
            // Input requests go straight to pending without state checks, pre-edit actions or UI
            // disabling.
            if (_isParameterInputRequest)
            {
                ModificationFailure = ModificationFailure.None;
                ModificationState = ModificationState.ModificationPending;
                continuation(null);
                return;
            }

            if (IsUpdatingServerValue)
            {
                UndoChanges();
                ModificationFailed(ModificationFailure.InvalidModification);
                continuation(new InvalidOperationException("PrepareModification must not be called while the server value is updated."));
                return;
            }

            // Only None and ModificationFailed may start a new edit; for example a second call
            // while already pending is rejected as InvalidModification.
            if (_modificationState != ModificationState.None &&
                _modificationState != ModificationState.ModificationFailed)
            {
                UndoChanges();
                ModificationFailed(ModificationFailure.InvalidModification);
                continuation(new InvalidOperationException("PrepareModification is only allowed in either ModificationState.None or ModificationState.ModificationFailed"));
                return;
            }

            // Remembered so the renderer's UI enablement can be restored after the pre-edit
            // actions finish or fail.
            _wasUiEnabled = _rendererState.IsUiEnabled;
            try
            {
                // With no pre-edit actions the edit becomes pending at once and the continuation
                // is called synchronously.
                if (_uidParameter.PreEditActionList == null ||
                    _uidParameter.PreEditActionList.Action == null ||
                    _uidParameter.PreEditActionList.Action.Length == 0)
                {
                    ModificationFailure = ModificationFailure.None;
                    ModificationState = ModificationState.ModificationPending;
                    continuation(null);
                    return;
                }

                ModificationFailure = ModificationFailure.None;
                ModificationState = ModificationState.PreparingModification;
                _rendererState.ShowStatus(Fdi.Ui.StatusCode.PreparingModification, _uidParameter.Label);
                _rendererState.IsUiEnabled = false;

                // The first action's label and help describe the whole action list; the result
                // arrives in OnPreEditActionCompletion.
                _deviceContext.ExecuteAction(
                    _uidParameter.PreEditActionList.Action[0].Label,
                    _uidParameter.PreEditActionList.Action[0].Help,
                    _uidParameter.PreEditActionList.Action,
                    ActionType.ImplicitAction,
                    succeeded => OnPreEditActionCompletion(succeeded, continuation));
            }
            catch (Exception e)
            {
                UndoChanges();
                _rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyParameter, _uidParameter.Label);
                Trace(TraceEventTypes.Error,
                    string.Empty,
                    "Preparing modification failed: Parameter " + _uidParameter.Label + ". Exception: " + e.Message);

                _rendererState.IsUiEnabled = _wasUiEnabled;
                ModificationFailed(ModificationFailure.PreEditActionFailed);
                continuation(e);
                return;
            }
        }

        /// <summary>
        /// Completion of the pre-edit actions; the outcome is handled on the renderer dispatcher
        /// and null is returned to the caller at once.
        /// </summary>
        private ActionExecutionInfo OnPreEditActionCompletion(bool succeeded, Action<Exception> continuation)
        {
            _rendererState.Dispatcher.BeginInvoke(new Action(() =>
               {
                   // If the parent entered aggregated review while the actions ran, the edit is
                   // abandoned with an OperationCanceledException and the server value is
                   // reapplied.
                   if (_parentLayoutViewModel != null && _parentLayoutViewModel.AggregatedReview)
                   {
                       ModificationState = ModificationState.None;
                       UndoChanges();
                       _rendererState.IsUiEnabled = _wasUiEnabled;
                       continuation(new OperationCanceledException());
                       return;
                   }

                   if (succeeded)
                   {
                       ModificationState = ModificationState.ModificationPending;
                       _rendererState.ShowStatus(Fdi.Ui.StatusCode.None);
                       _rendererState.IsUiEnabled = _wasUiEnabled;
                       // GoodEdited maps to ChangeState Modified, so the control shows the
                       // modified marker as soon as editing is allowed.
                       StatusCode = SharedConstants.StatusCode_GoodEdited;
                       continuation(null);
                       return;
                   }

                   Trace(TraceEventTypes.Error, string.Empty, "The invocation of a pre-edit action failed for parameter " + Label);
                   _rendererState.ShowStatus(Fdi.Ui.StatusCode.PreparingModificationFailed, _uidParameter.Label);
                   _rendererState.ShowMessageBox(MessageBoxKind.PreEditActionOfParameterFailed, _uidParameter.Label);
                   _rendererState.IsUiEnabled = _wasUiEnabled;
                   // The failure is recorded before UndoChanges, so UndoChanges then replaces the
                   // status with the last server status.
                   ModificationFailed(ModificationFailure.PreEditActionFailed);
                   UndoChanges();
                   continuation(new UiEngineException(UiEngineErrorCode.PreEditActionFailed));
                   return;
               }
            ));

            return null;
        }

        /// <summary>
        /// Converts the edited value and starts the lock, write and post-edit chain. Must run on
        /// the renderer dispatcher and only from ModificationPending. Like PrepareModification,
        /// errors go to the continuation instead of being thrown.
        /// </summary>
        public void CompleteModification(object newValue, Action<Exception> continuation = null)
        {
            _rendererState.Dispatcher.VerifyAccess();
            if (continuation == null)
            {
                continuation = delegate { };
            }

            // A doomed view model refuses to write without changing its modification state.
            if (_doomed)
            {
                continuation(new InvalidOperationException("View model is doomed."));
                return;
            }

            if (_modificationState != ModificationState.ModificationPending)
            {
                UndoChanges();
                ModificationFailed(ModificationFailure.InvalidModification);
                continuation(new InvalidOperationException("CompleteModification is only allowed in ModificationState.ModificationPending"));
                return;
            }


            DisableUiIfNecessary();
            ModificationState = ModificationState.CompletingModification;
            _rendererState.ShowStatus(Fdi.Ui.StatusCode.CompletingModification, _uidParameter.Label);
            // This device context reference is released by each end point of the chain:
            // CompletingModificationFailed, the no-post-edit-action path of InvokePostEditAction
            // and OnPostEditActionCompletion.
            _deviceContext.AddReference();

            DataValue newDataValue;
            // The edited value is converted to a DataValue of the parameter's FDI data type; a
            // value that cannot be converted fails the edit as InvalidModification before any lock
            // is requested.
            if (!FdiDataValueConverter.CreateFdiDataValue(newValue, FdiDataType, out newDataValue))
            {
                Trace(TraceEventTypes.Error, string.Empty, "Failed to create FDI value for parameter " + _uidParameter.Label);
                _rendererState.ShowStatus(Fdi.Ui.StatusCode.CompletingModificationFailed, _uidParameter.Label);
                _rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyParameter, _uidParameter.Label);
                CompletingModificationFailed(ModificationFailure.InvalidModification);
                continuation(new UiEngineException(UiEngineErrorCode.InitiateWriteFailed));
                return;
            }

            try
            {
                // The lock is requested on the node specifier built in the constructor; its result
                // arrives in InitLockCompleted.
                _editContext.AccessControl.BeginInitLock(_deviceNodeSpecifier, null,
                    ar => InitLockCompleted(ar, newDataValue, continuation), null);
            }
            catch (Exception e)
            {
                Trace(TraceEventTypes.Error, string.Empty,
                    "Completing modification failed: Parameter " + _uidParameter.Label + ". Exception: " + e.Message);

                _rendererState.ShowStatus(Fdi.Ui.StatusCode.FailedToAcquireLock);
                _rendererState.ShowMessageBox(MessageBoxKind.FailedToAcquireLock);
                CompletingModificationFailed(ModificationFailure.FailedToAcquireLock);
                continuation(e);
            }
        }

        /// <summary>
        /// Input requests leave the renderer's UI enablement untouched; otherwise the current state
        /// is saved and the UI disabled until RestoreUiIfNecessary.
        /// </summary>
        private void DisableUiIfNecessary()
        {
            if (!_isParameterInputRequest)
            {
                _wasUiEnabled = _rendererState.IsUiEnabled;
                _rendererState.IsUiEnabled = false;
            }
        }

        private void RestoreUiIfNecessary()
        {
            if (!_isParameterInputRequest)
            {
                _rendererState.IsUiEnabled = _wasUiEnabled;
            }
        }

        /// <summary>
        /// Handles the lock result on the renderer dispatcher, then starts the write. A failed
        /// EndInitLock leaves _deviceIsLocked false, so the unlock in CompletingModificationFailed
        /// does nothing.
        /// </summary>
        private void InitLockCompleted(IAsyncResult asyncResult, DataValue newDataValue, Action<Exception> continuation)
        {
            _rendererState.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _editContext.AccessControl.EndInitLock(asyncResult);
                }
                catch (Exception e)
                {
                    _rendererState.ShowStatus(Fdi.Ui.StatusCode.FailedToAcquireLock);
                    _rendererState.ShowMessageBox(MessageBoxKind.FailedToAcquireLock);
                    CompletingModificationFailed(ModificationFailure.FailedToAcquireLock);
                    continuation(e);
                    return;
                }

                try
                {
                    // Marked locked before the write starts, so any failure from here on releases
                    // the lock through UnlockDeviceIfLocked.
                    _deviceIsLocked = true;
                    // The write targets the data item's node path with the same online flag as the
                    // lock specifier; any exception here, including from a missing data item, is
                    // reported as an unhandled exception and fails the edit as FailedToWrite.
                    WriteSpecifier writeSpecifier = new WriteSpecifier(new NodeSpecifier(_dataItem.NodePath, _rendererState.Context == Context.Online), newDataValue);
                    FdiList<WriteSpecifier> specifiers = new FdiList<WriteSpecifier> { writeSpecifier };
                    _editContext.DeviceModel.BeginWrite(specifiers, true,
                        ar => WriteCompleted(ar, newDataValue.Value, continuation), null);
                }
                catch (Exception e)
                {
                    _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(e, false));
                    Trace(TraceEventTypes.Error, string.Empty,
                        "Failed to wrtie modified parameter value to EditContext. Parameter: " + _uidParameter.Label);

                    _rendererState.ShowStatus(Fdi.Ui.StatusCode.PreparingModificationFailed, _uidParameter.Label);
                    _rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyParameter, _uidParameter.Label);
                    CompletingModificationFailed(ModificationFailure.FailedToWrite);
                    continuation(new UiEngineException(UiEngineErrorCode.InitiateWriteFailed));
                }
            }));
        }

        /// <summary>
        /// Handles the write result on the renderer dispatcher and continues with the post-edit
        /// actions unless the write failed.
        /// </summary>
        private void WriteCompleted(IAsyncResult ar, object newValue, Action<Exception> continuation)
        {
            _rendererState.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        FdiList<WriteResult> writeResults = _editContext.DeviceModel.EndWrite(ar);
                        // Only a single result is inspected; it fails when it is null, carries
                        // error text or has a non-good result code, for example a good code with
                        // error text still counts as a failure.
                        if (writeResults.Count == 1)
                        {
                            WriteResult writeResult = writeResults[0];
                            if (writeResult == null ||
                                writeResult.InnerErrorInfo != null && writeResult.InnerErrorInfo.ErrorText != null && writeResult.InnerErrorInfo.ErrorText.Text != null ||
                                !writeResult.ResultCode.IsGood())
                            {
                                _rendererState.ShowStatus(Fdi.Ui.StatusCode.WritingParameterToServerFailed, _uidParameter.Label);
                                _rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyParameter, _uidParameter.Label);
                                CompletingModificationFailed(ModificationFailure.FailedToWrite);
                                continuation(new UiEngineException(UiEngineErrorCode.InitiateWriteFailed));
                                return;
                            }

                            // The value compared is the converted FDI value, so the comparison
                            // uses the same type as the server value.
                            if (CheckIfModifiedValueEqualsToServerValue(newValue))
                            {
                                // If the modified value is equal to the server value, there will be no server 
                                // value change notification and still notifying the change state is required.
                                UndoChanges();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _rendererState.ShowStatus(Fdi.Ui.StatusCode.WritingParameterToServerFailed, _uidParameter.Label);
                        _rendererState.ShowMessageBox(MessageBoxKind.FailedToModifyParameter, _uidParameter.Label);
                        CompletingModificationFailed(ModificationFailure.FailedToWrite);
                        continuation(e);
                        return;
                    }

                    InvokePostEditAction(continuation);
                }));
        }

        /// <summary>
        /// Runs the post-edit actions while the device is still locked; with none it finishes the
        /// edit directly: unlock, clear status, restore UI, return to None, finish any deferred
        /// teardown, release the reference and report success.
        /// </summary>
        private void InvokePostEditAction(Action<Exception> continuation)
        {
            try
            {
                if (UidParameter.PostEditActionList == null ||
                    UidParameter.PostEditActionList.Action == null ||
                    UidParameter.PostEditActionList.Action.Length == 0)
                {
                    UnlockDeviceIfLocked();
                    _rendererState.ShowStatus(Fdi.Ui.StatusCode.None);
                    RestoreUiIfNecessary();
                    ModificationState = ModificationState.None;
                    UninitiaizeIfRequested();
                    _deviceContext.ReleaseReference();
                    continuation(null);
                    return;
                }

                // The result arrives in OnPostEditActionCompletion; an exception from starting the
                // actions fails the edit as PostEditActionFailed.
                _deviceContext.ExecuteAction(
                    _uidParameter.PostEditActionList.Action[0].Label,
                    _uidParameter.PostEditActionList.Action[0].Help,
                    UidParameter.PostEditActionList.Action,
                    ActionType.ImplicitAction, succeeded => OnPostEditActionCompletion(succeeded, continuation));
            }
            catch (Exception e)
            {
                _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(e, false));
                Trace(TraceEventTypes.Error, string.Empty, "The invocation of a post-edit action failed for parameter " + _uidParameter.Label);
                _rendererState.ShowStatus(Fdi.Ui.StatusCode.CompletingModificationFailed, _uidParameter.Label);
                ShowPostEditActionFailedMessageBox();
                CompletingModificationFailed(ModificationFailure.PostEditActionFailed);
                continuation(new UiEngineException(UiEngineErrorCode.PostEditActionFailed));
                return;
            }
        }

        /// <summary>
        /// Final step after the post-edit actions. Unlike the other completions it does not go
        /// through the dispatcher. The lock is released and the UI restored whatever the outcome; a
        /// failure marks the edit failed and reapplies the server value.
        /// </summary>
        private ActionExecutionInfo OnPostEditActionCompletion(bool succeeded, Action<Exception> continuation)
        {
            UnlockDeviceIfLocked();
            _rendererState.ShowStatus(Fdi.Ui.StatusCode.None);
            RestoreUiIfNecessary();
            if (succeeded)
            {
                ModificationState = ModificationState.None;
                UninitiaizeIfRequested();
                _deviceContext.ReleaseReference();
                continuation(null);
            }
            else
            {
                ShowPostEditActionFailedMessageBox();
                ModificationFailed(ModificationFailure.PostEditActionFailed);

                UndoChanges();
                UninitiaizeIfRequested();
                _deviceContext.ReleaseReference();
                continuation(new UiEngineException(UiEngineErrorCode.PostEditActionFailed));
            }

            return null;
        }

        /// <summary>
        /// Input requests do not show this message box.
        /// </summary>
        private void ShowPostEditActionFailedMessageBox()
        {
            if (!_isParameterInputRequest)
                _rendererState.ShowMessageBox(MessageBoxKind.PostEditActionOfParameterFailed, _uidParameter.Label);
        }

        /// <summary>
        /// Common exit for failures after CompleteModification started. Teardown runs before the
        /// reference is released, so the reference UninitializeViewModel takes for removal is added
        /// before the edit's own reference is dropped.
        /// </summary>
        private void CompletingModificationFailed(ModificationFailure causeOfFailure)
        {
            UnlockDeviceIfLocked();
            UndoChanges();
            ModificationFailed(causeOfFailure);
            RestoreUiIfNecessary();
            UninitiaizeIfRequested();
            _deviceContext.ReleaseReference();
        }

        /// <summary>
        /// Decides whether a successful write left the value unchanged. A missing server value
        /// gives false, and so do differing type codes, for example an Int32 server value of 5
        /// against an Int64 of 5; floats and doubles use the validator comparison, other types
        /// Equals.
        /// </summary>
        private bool CheckIfModifiedValueEqualsToServerValue(object modifiedValue)
        {
            if (_serverValue == null ||
                _serverValue is NullValue || _serverValue.Value == null)
            {
                return false;
            }

            TypeCode serverTypeCode = Type.GetTypeCode(_serverValue.Value.GetType());
            if (Type.GetTypeCode(modifiedValue.GetType()) != serverTypeCode)
            {
                return false;
            }

            if (serverTypeCode == TypeCode.Single)
            {
                // Float conversion sometimes results in rounding errors. DataValidtor has a tolerance.
                return DataValidator.Compare((float)_serverValue.Value, (float)modifiedValue) == 0;
            }
            if (serverTypeCode == TypeCode.Double)
            {
                // Double conversion sometimes results in rounding errors. DataValidtor has a tolerance.
                return DataValidator.Compare((double)_serverValue.Value, (double)modifiedValue) == 0;
            }

            return _serverValue.Value.Equals(modifiedValue);
        }

        /// <summary>
        /// Abandons a pending edit; unlike PrepareModification and CompleteModification it throws
        /// on a wrong state. No lock or device context reference is held while pending, so only the
        /// UI state and display value are reset.
        /// </summary>
        public void CancelModification()
        {
            _rendererState.Dispatcher.VerifyAccess();
            if (_modificationState != ModificationState.ModificationPending)
            {
                throw new InvalidOperationException("CancelModification is only allowed in ModificationState.ModificationPending");
            }
            _rendererState.ShowStatus(Fdi.Ui.StatusCode.None);
            // Enables the renderer UI outright rather than restoring a saved state.
            _rendererState.IsUiEnabled = true;
            ModificationState = ModificationState.None;
            UndoChanges();
        }

        /// <summary>
        /// Ends a pending edit as failed with InvalidUserInput; from ModificationFailed a new
        /// PrepareModification is allowed again.
        /// </summary>
        public void FailModification()
        {
            _rendererState.Dispatcher.VerifyAccess();
            if (_modificationState != ModificationState.ModificationPending)
            {
                throw new InvalidOperationException("FailModification is only allowed in ModificationState.ModificationPending");
            }
            _rendererState.ShowStatus(Fdi.Ui.StatusCode.None);
            ModificationFailed(ModificationFailure.InvalidUserInput);
            _rendererState.IsUiEnabled = true;
            UndoChanges();
        }

        /// <summary>
        /// Releases the lock at most once: the flag is cleared before BeginExitLock, so a failing
        /// unlock is not retried. Errors, synchronous or from EndExitLock, are raised as unhandled
        /// exception events and not passed on.
        /// </summary>
        private void UnlockDeviceIfLocked()
        {
            if (!_deviceIsLocked)
            {
                return;
            }

            try
            {
                _deviceIsLocked = false;
                _editContext.AccessControl.BeginExitLock(_deviceNodeSpecifier, ar =>
                {
                    try
                    {
                        _editContext.AccessControl.EndExitLock(ar);
                    }
                    catch (Exception e)
                    {
                        _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(e, false));
                    }
                }, null);
            }
            catch (Exception e)
            {
                _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(e, false));
                return;
            }
        }

        /// <summary>
        /// The cause is set before the state, so handlers of the ModificationState notification
        /// already see the failure cause.
        /// </summary>
        private void ModificationFailed(ModificationFailure causeOfFailure)
        {
            ModificationFailure = causeOfFailure;
            ModificationState = ModificationState.ModificationFailed;
        }
        #endregion Modification Methods
        #region EventHandling

        /// <summary>
        /// Re-raises notifications for the properties whose getters depend on DisplayOptions,
        /// recomputes IsEnabled for the DisableUi flag and refreshes the icon.
        /// </summary>
        protected virtual void OnDisplayOptionsChanged()
        {
            UpdateIsEnabled();
            OnPropertyChanged("StatusCode");
            OnPropertyChanged("StatusInfo");
            OnPropertyChanged("ChangeState");
            OnPropertyChanged("ChangeStateToolTipText");
            OnPropertyChanged("ChangeStateToolTipTextColor");
            OnPropertyChanged("ChangeStateColor");
            UpdateChangeStateImageIfRequired();
        }

        /// <summary>
        /// Hook for subclasses, called by the IsFocused setter on each change.
        /// </summary>
        protected virtual void OnFocusChanged()
        {

        }

        /// <summary>
        /// A change of the parent's Access can disable the control in offline context, so IsEnabled
        /// is recomputed.
        /// </summary>
        private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Access")
            {
                UpdateIsEnabled();
            }
        }

        /// <summary>
        /// Always records the latest server value and status, so a later UndoChanges shows the
        /// newest data, but pushes it to the display only when no edit is in the pending or
        /// preparing stages; for example a value arriving while ModificationPending does not
        /// overwrite the user's input.
        /// </summary>
        private void OnDataUpdated(object sender, DataUpdateEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            _serverStatuCode = e.StatusCode;
            _serverValue = e.Value;

            if (_modificationState == ModificationState.None ||
                _modificationState == ModificationState.ModificationFailed ||
                _modificationState == ModificationState.CompletingModification)
            {
                ProcessServerValue();
            }
        }

        /// <summary>
        /// Applies the last recorded server value and status to the display while
        /// IsUpdatingServerValue is true. A missing value passes null with the server status; a
        /// data type that differs from the parameter's passes null with BadTypeMistatch; otherwise
        /// the status is set, then the value is passed on.
        /// </summary>
        private void ProcessServerValue()
        {
            if (_serverValue == null ||
                _serverValue is NullValue || _serverValue.Value == null)
            {
                IsUpdatingServerValue = true;
                ValueUpdatedByServer(null);
                StatusCode = _serverStatuCode;
                IsUpdatingServerValue = false;
                return;
            }

            if (!ValidateDataType(_serverValue.DataType))
            {
                IsUpdatingServerValue = true;
                StatusCode = SharedConstants.StatusCode_BadTypeMistatch;
                ValueUpdatedByServer(null);
                IsUpdatingServerValue = false;
                return;
            }

            IsUpdatingServerValue = true;
            StatusCode = _serverStatuCode;
            ValueUpdatedByServer(_serverValue.Value);
            IsUpdatingServerValue = false;
        }

        /// <summary>
        /// Discarding an edit means showing the last server state again, which also replaces an
        /// edited status such as GoodEdited.
        /// </summary>
        private void UndoChanges()
        {
            ProcessServerValue();
        }

        #endregion EventHandling

        /// <summary>
        /// Receives the server value for display, or null when there is no value or its type does
        /// not match; runs while IsUpdatingServerValue is true.
        /// </summary>
        protected abstract void ValueUpdatedByServer(object serverValue);

        /// <summary>
        /// Requires exact equality with the parameter's FDI data type; a mismatch is traced with
        /// label, expected and actual type.
        /// </summary>
        private bool ValidateDataType(DataType dataType)
        {
            if (FdiDataType == dataType)
            {
                return true;
            }

            Trace(TraceEventTypes.Error, "Data with unexpected data type is recieved. Parameter: {0}; Expected type: {1};  Actual type: {2}.",
                _uidParameter.Label, FdiDataType, dataType);

            return false;
        }

        private bool _deviceIsLocked;

        /// <summary>
        /// Last status from a data update, or from a non-good DataItemAdded result;
        /// ProcessServerValue applies it.
        /// </summary>
        private StatusCode _serverStatuCode;

        /// <summary>
        /// Last DataValue from a data update; used by ProcessServerValue and
        /// CheckIfModifiedValueEqualsToServerValue.
        /// </summary>
        private DataValue _serverValue;

        /// <summary>
        /// Checks in order of precedence: the DisableUi display option, the parent's offline access
        /// and review mode, the specialist class, then handling. For example a write-only parameter
        /// with no restriction is enabled, a read-only one is not.
        /// </summary>
        private void UpdateIsEnabled()
        {
            if (DisplayOptions.HasFlag(DisplayOptions.DisableUi))
            {
                IsEnabled = false;
                return;
            }

            if (_parentLayoutViewModel != null)
            {
                // In offline mode an online-only parent layout locks its parameters. Online, the
                // parent's Access does not affect the result here.
                if (_rendererState.Context == Context.Offline && _parentLayoutViewModel.Access == AccessT.ONLINE)
                {
                    IsEnabled = false;
                    return;
                }

                if (_parentLayoutViewModel.AggregatedReview)
                {
                    IsEnabled = false;
                    return;
                }

            }

            if (Class.HasValue &&
                Class.Value.HasFlag(ParameterClassT.SPECIALIST) &&
                !_rendererState.Specialist)
            {
                IsEnabled = false;
                return;
            }

            IsEnabled = _handling == HandlingT.rw || _handling == HandlingT.wo;
        }

        /// <summary>
        /// UI enablement saved before an edit disables the renderer UI; restored by
        /// RestoreUiIfNecessary and on pre-edit completion.
        /// </summary>
        private bool _wasUiEnabled;

        /// <summary>
        /// A write-only parameter that reports BadNotReadable is treated as normal: the error
        /// brushes and tooltip are suppressed and the information icon is shown instead of the
        /// error icon.
        /// </summary>
        private static bool IsWriteOnlyParameterWithValidStatus(HandlingT handling, StatusCode statusCode)
        {
            return statusCode == SharedConstants.StatusCode_BadNotReadable && handling == HandlingT.wo;
        }

        /// <summary>
        /// With UseCustomChangeStateImage set the image is left to whoever set it; otherwise it
        /// follows the displayed state, so HideValue leads to a NotModified state with the default
        /// status.
        /// </summary>
        private void UpdateChangeStateImageIfRequired()
        {
            if (!DisplayOptions.HasFlag(DisplayOptions.UseCustomChangeStateImage))
            {
                ChangeStateImage = GetChangeStateImage(ChangeState, StatusCode, UidParameter.Handling, LocalizedResources);
            }
        }

        /// <summary>
        /// Instance shortcut that uses this view model's own localized resources and renderer
        /// state.
        /// </summary>
        protected string StatusInfoFromStatusCode(StatusCode statusCode)
        {
            return StatusInfoFromStatusCode(statusCode, this.LocalizedResources, _rendererState);
        }

        /// <summary>
        /// Maps a status code to a change state. BadOutOfRange counts as Warning despite its name.
        /// Any code not listed throws ArgumentOutOfRangeException, which the StatusCode setter
        /// passes on to its caller.
        /// </summary>
        internal static ChangeState ChangeStateFromStatusCode(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case SharedConstants.StatusCode_Good:
                case SharedConstants.StatusCode_GoodDependentValueChanged:
                    return ChangeState.NotModified;

                case SharedConstants.StatusCode_GoodEdited:
                    return ChangeState.Modified;

                case SharedConstants.StatusCode_Good_LocalOverride:
                case SharedConstants.StatusCode_GoodPostActionFailed:
                case SharedConstants.StatusCode_Uncertain:
                case SharedConstants.StatusCode_UncertainNoCommunicationLastValue:
                case SharedConstants.StatusCode_UncertainLastUsableValue:
                case SharedConstants.StatusCode_UncertainSubstituteValue:
                case SharedConstants.StatusCode_UncertainInitialValue:
                case SharedConstants.StatusCode_UncertainSensorNotAccurate:
                case SharedConstants.StatusCode_UncertainEngineeringUnitsExceeded:
                case SharedConstants.StatusCode_UncertainSubnormal:
                case SharedConstants.StatusCode_UncertainDominantValueChanged:
                case SharedConstants.StatusCode_UncertainDependentValueChanged:
                case SharedConstants.StatusCode_BadOutOfRange:
                    return ChangeState.Warning;


                case SharedConstants.StatusCode_Bad:
                case SharedConstants.StatusCode_BadAlreadyLocked:
                case SharedConstants.StatusCode_BadAttributeInvalid:
                case SharedConstants.StatusCode_BadConfigurationError:
                case SharedConstants.StatusCode_BadDeviceFailure:
                case SharedConstants.StatusCode_BadIndexRangeInvalid:
                case SharedConstants.StatusCode_BadInvalidState:
                case SharedConstants.StatusCode_BadMaxAgeInvalid:
                case SharedConstants.StatusCode_BadNodeInvalid:
                case SharedConstants.StatusCode_BadNotConnected:
                case SharedConstants.StatusCode_BadNothingToDo:
                case SharedConstants.StatusCode_BadNotReadable:
                case SharedConstants.StatusCode_BadNotSupported:
                case SharedConstants.StatusCode_BadRequestCancelled:
                case SharedConstants.StatusCode_BadNotWritable:
                case SharedConstants.StatusCode_BadOutOfService:
                case SharedConstants.StatusCode_BadSensorFailure:
                case SharedConstants.StatusCode_BadSubscriptionIdInvalid:
                case SharedConstants.StatusCode_BadTimeout:
                case SharedConstants.StatusCode_BadTooManyOperations:
                case SharedConstants.StatusCode_BadTooManySubscriptions:
                case SharedConstants.StatusCode_BadTypeMistatch:
                case SharedConstants.StatusCode_BadUIPHandleInvalid:
                case SharedConstants.StatusCode_BadUnexpectedError:
                case SharedConstants.StatusCode_BadUserAccessDenied:
                case SharedConstants.StatusCode_BadWaitingForInitialData:
                case SharedConstants.StatusCode_BadDominantValueChanged:
                case SharedConstants.StatusCode_BadDependentValueChanged:
                    return ChangeState.Error;

                default:
                    throw new ArgumentOutOfRangeException("statusCode");
            }
        }

        /// <summary>
        /// Looks up localized status text. Five codes, GoodEdited, GoodDependentValueChanged,
        /// BadDominantValueChanged, BadDependentValueChanged and UncertainDependentValueChanged,
        /// use an offline text whenever the context is not online. Unlisted codes give an empty
        /// string instead of throwing.
        /// </summary>
        internal static string StatusInfoFromStatusCode(StatusCode statusCode, LocalizedResources localizedResources,
            IUidRendererState rendererState)
        {
            switch (statusCode)
            {
                case SharedConstants.StatusCode_Good:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_GoodKey);

                case SharedConstants.StatusCode_Good_LocalOverride:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Good_LocalOverrideKey);

                case SharedConstants.StatusCode_GoodEdited:
                    if (rendererState.Context != Context.Online)
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Offline_Good_EditedKey);
                    }
                    else
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Good_EditedKey);
                    }

                case SharedConstants.StatusCode_GoodPostActionFailed:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Good_PostActionFailedKey);

                case SharedConstants.StatusCode_GoodDependentValueChanged:
                    if (rendererState.Context != Context.Online)
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Offline_Good_DependentValueChangedKey);
                    }
                    else
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Good_DependentValueChangedKey);
                    }

                case SharedConstants.StatusCode_Bad:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_BadKey);
                case SharedConstants.StatusCode_BadAlreadyLocked:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_AlreadyLockedKey);
                case SharedConstants.StatusCode_BadAttributeInvalid:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_AttributeInvalidKey);
                case SharedConstants.StatusCode_BadConfigurationError:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_ConfigurationErrorKey);
                case SharedConstants.StatusCode_BadDeviceFailure:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_DeviceFailureKey);
                case SharedConstants.StatusCode_BadIndexRangeInvalid:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_IndexRangeInvalidKey);
                case SharedConstants.StatusCode_BadInvalidState:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_InvalidStateKey);
                case SharedConstants.StatusCode_BadMaxAgeInvalid:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_MaxAgeInvalidKey);
                case SharedConstants.StatusCode_BadNodeInvalid:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_NodeInvalidKey);
                case SharedConstants.StatusCode_BadNotConnected:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_NotConnectedKey);
                case SharedConstants.StatusCode_BadNothingToDo:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_NothingToDoKey);
                case SharedConstants.StatusCode_BadNotReadable:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_NotReadableKey);
                case SharedConstants.StatusCode_BadNotSupported:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_NotSupportedKey);
                case SharedConstants.StatusCode_BadRequestCancelled:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_RequestCancelledKey);
                case SharedConstants.StatusCode_BadNotWritable:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_NotWritableKey);
                case SharedConstants.StatusCode_BadOutOfRange:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_OutOfRangeKey);
                case SharedConstants.StatusCode_BadOutOfService:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_OutOfServiceKey);
                case SharedConstants.StatusCode_BadSensorFailure:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_SensorFailureKey);
                case SharedConstants.StatusCode_BadSubscriptionIdInvalid:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_SubscriptionIdInvalidKey);
                case SharedConstants.StatusCode_BadTimeout:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_TimeoutKey);
                case SharedConstants.StatusCode_BadTooManyOperations:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_TooManyOperationsKey);
                case SharedConstants.StatusCode_BadTooManySubscriptions:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_TooManySubscriptionsKey);
                case SharedConstants.StatusCode_BadTypeMistatch:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_TypeMismatchKey);
                case SharedConstants.StatusCode_BadUIPHandleInvalid:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_UIPHandleInvalidKey);
                case SharedConstants.StatusCode_BadUnexpectedError:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_UnexpectedErrorKey);
                case SharedConstants.StatusCode_BadUserAccessDenied:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_UserAccessDeniedKey);
                case SharedConstants.StatusCode_BadWaitingForInitialData:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_WaitingForInitialDataKey);
                case SharedConstants.StatusCode_BadDominantValueChanged:
                    if (rendererState.Context != Context.Online)
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Offline_Bad_DominantValueChangedKey);
                    }
                    else
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_DominantValueChangedKey);
                    }

                case SharedConstants.StatusCode_BadDependentValueChanged:
                    if (rendererState.Context != Context.Online)
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Offline_Bad_DependentValueChangedKey);
                    }
                    else
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Bad_DependentValueChangedKey);
                    }

                case SharedConstants.StatusCode_Uncertain:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_UncertainKey);
                case SharedConstants.StatusCode_UncertainNoCommunicationLastValue:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_NoCommunicationLastValueKey);
                case SharedConstants.StatusCode_UncertainLastUsableValue:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_LastUsableValueKey);
                case SharedConstants.StatusCode_UncertainSubstituteValue:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_SubstituteValueKey);
                case SharedConstants.StatusCode_UncertainInitialValue:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_InitialValueKey);
                case SharedConstants.StatusCode_UncertainSensorNotAccurate:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_SensorNotAccurateKey);
                case SharedConstants.StatusCode_UncertainEngineeringUnitsExceeded:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_EngineeringUnitsExceededKey);
                case SharedConstants.StatusCode_UncertainSubnormal:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_SubnormalKey);
                case SharedConstants.StatusCode_UncertainDominantValueChanged:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_DominantValueChangedKey);
                case SharedConstants.StatusCode_UncertainDependentValueChanged:
                    if (rendererState.Context != Context.Online)
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Offline_Uncertain_DependentValueChangedKey);
                    }
                    else
                    {
                        return GetLocalizedString(localizedResources, rendererState, ResourceKey.StatusText_Uncertain_DependentValueChangedKey);
                    }

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Tooltip text is empty when value or status info is hidden, and for Modified and
        /// NotModified states; Error and Warning get their localized texts unless the write-only
        /// exception applies.
        /// </summary>
        internal static string GetChangeStateToolTipText(ChangeState changeState, StatusCode statusCode, HandlingT handling,
            DisplayOptions displayOptions, LocalizedResources localizedResources, IUidRendererState rendererState)
        {
            if (displayOptions.HasFlag(DisplayOptions.HideValue) || displayOptions.HasFlag(DisplayOptions.HideStatusInfo))
            {
                return string.Empty;
            }

            switch (changeState)
            {
                case ChangeState.Error:
                    if (IsWriteOnlyParameterWithValidStatus(handling, statusCode))
                    {
                        return string.Empty;
                    }

                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.ChangeStateText_ErrorKey);
                case ChangeState.Warning:
                    return GetLocalizedString(localizedResources, rendererState, ResourceKey.ChangeStateText_WarningKey);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Black unless an error or warning is shown: red for errors other than the write-only
        /// exception, dark orange for warnings.
        /// </summary>
        internal static Brush GetChangeStateToolTipTextColor(ChangeState changeState, StatusCode statusCode, HandlingT handling,
            DisplayOptions displayOptions)
        {
            if (displayOptions.HasFlag(DisplayOptions.HideValue) || displayOptions.HasFlag(DisplayOptions.HideStatusInfo))
            {
                return Brushes.Black;
            }

            switch (changeState)
            {
                case ChangeState.Error:
                    if (IsWriteOnlyParameterWithValidStatus(handling, statusCode))
                    {
                        return Brushes.Black;
                    }

                    return Brushes.Red;

                case ChangeState.Warning:
                    return Brushes.DarkOrange;

                case ChangeState.NotModified:
                default:
                    return Brushes.Black;
            }
        }

        /// <summary>
        /// Same rules as the tooltip color but with a transparent default, plus yellow for Modified
        /// so edited values stand out.
        /// </summary>
        internal static Brush GetChangeStateColor(ChangeState changeState, StatusCode statusCode, HandlingT handling,
            DisplayOptions displayOptions)
        {
            if (displayOptions.HasFlag(DisplayOptions.HideValue) || displayOptions.HasFlag(DisplayOptions.HideStatusInfo))
            {
                return Brushes.Transparent;
            }

            switch (changeState)
            {
                case ChangeState.Error:
                    if (IsWriteOnlyParameterWithValidStatus(handling, statusCode))
                    {
                        return Brushes.Transparent;
                    }

                    return Brushes.Red;

                case ChangeState.Warning:
                    return Brushes.DarkOrange;

                case ChangeState.Modified:
                    return Brushes.Yellow;

                case ChangeState.NotModified:
                default:
                    return Brushes.Transparent;
            }
        }

        /// <summary>
        /// Takes no display options; callers pass the ChangeState and StatusCode getters, which
        /// already apply HideValue. NotModified shows the dependencies icon only for
        /// GoodDependentValueChanged and otherwise no image.
        /// </summary>
        internal static object GetChangeStateImage(ChangeState changeState, StatusCode statusCode, HandlingT handling,
           LocalizedResources localizedResources)
        {
            switch (changeState)
            {
                case ChangeState.Modified:
                    return localizedResources[ResourceKey.ModifiedIconKey];

                case ChangeState.Warning:
                    return localizedResources[ResourceKey.WarningIconKey];

                case ChangeState.Error:
                    if (IsWriteOnlyParameterWithValidStatus(handling, statusCode))
                    {
                        return localizedResources[ResourceKey.InformationIconKey];
                    }

                    return localizedResources[ResourceKey.ErrorIconKey];

                case ChangeState.NotModified:
                    if (statusCode == SharedConstants.StatusCode_GoodDependentValueChanged)
                    {
                        return localizedResources[ResourceKey.DependenciesIconKey];
                    }

                    return null;

                default:
                    return null;
            }
        }
    }
}
