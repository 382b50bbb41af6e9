using System;
using System.Reflection;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using JetBrains.Annotations;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ZenbeFen.DtmAdapter.UserInterface
{
    /// <summary>
    ///   Represents the base for view model implementations.
    /// </summary>    
    internal abstract class GuiAdapterViewModel : GuiAdapterServiceComponent, INotifyPropertyChanged
    {
        #region declaration

        /// <summary>
        /// Accumulates across calls; each online progress tick adds 55 degrees, so after three
        /// ticks it holds 165. It never wraps to 360.
        /// </summary>
        double _RotationAngle;

        /// <summary>
        /// The online and offline flags are volatile because status updates may set them from
        /// threads other than the one reading them during binding.
        /// </summary>
        volatile bool _IsOffline;

        volatile bool _IsOnline;
        volatile bool _IsEnabled;


        #endregion

        #region abstracts

        /// <summary>
        ///   Creates control which is used as visual part (view).
        /// </summary>
        public abstract void CreateControl();

        /// <summary>
        ///   Notifies the config view model when the control is loaded.
        /// </summary>
        public abstract void ControlLoaded();

        #endregion

        #region methods
        /// <summary>
        /// Resets every status bar field to its starting value. The constructor calls it, and later
        /// calls bring the bar back to standby, dataset not read, no data source and passive health.
        /// </summary>
        public void InitializeStatusBar()
        {
            // Only the offline flag is cleared here; IsOnline is left as it is, so the two flags
            // may both read false until UpdateOnlineState sets them as a pair.
            SetProperty(() => IsOffline, false);
            SetProperty(() => DtmConnectionState, DtmConnectionState.Standby);

            var communicationProgressImageUri = "Dynamic_value.gif".ToResourceUri();
            SetProperty(() => CommunicationProgressImageUri, communicationProgressImageUri);
            SetProperty(() => StatusBarIconWidth, 22);
            SetProperty(() => DatasetState, DatasetState.NotRead);

            // The null has to be cast to the nullable enum so that T is inferred as
            // UiFunctionDataSource? and the value is accepted.
            SetProperty(() => UiFunctionDataSource, null as UiFunctionDataSource?);
            SetProperty(() => DeviceHealth, Managers.FunctionManagement.DeviceHealth.Passive);
            // Reads the user level from Env, so the environment must already be set by the base
            // constructor before this runs.
            SetProperty(() => UserLevel, Env.UserInformation.UserLevel);
        }

        /// <summary>
        ///   Gets current state of communication channel.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public DtmConnectionState DtmConnectionState { get; set; }

        [Obfuscation(Exclude = true)]
        /// <summary>
        ///   Gets URI of the image source that is used for communication progress.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Uri CommunicationProgressImageUri { get; set; }

        /// <summary>
        ///   Gets the angle of the rotation for communication progress.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public double CommunicationProgressAngle { get; set; }

        /// <summary>
        ///   Gets whether instance data source is used.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public UiFunctionDataSource? UiFunctionDataSource { get; set; }

        /// <summary>
        ///   Gets whether instance data set is up-to-date or whether it shall be read from device.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public DatasetState DatasetState { get; set; }

        /// <summary>
        ///   Gets the health state of the device.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public DeviceHealth DeviceHealth { get; set; }

        /// <summary>
        ///   Gets current user access level.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public FdtUserLevel UserLevel { get; set; }

        /// <summary>
        ///   Gets width of communication progress icons in status bar.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int StatusBarIconWidth { get; set; }



        /// <summary>
        ///   Indicates whether DTM is connected to device or not.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsOffline
        {
            // A direct set bypasses SetProperty, so bindings are notified only when the value is
            // changed through SetProperty.
            get => _IsOffline;
            set => _IsOffline = value;
        }

        /// <summary>
        ///   Updates the UI function on the online/offline state.
        /// </summary>
        /// <param name="isOnline">New online/offline state.</param>
        public void UpdateOnlineState(bool isOnline)
        {
            // Both flags are always set together here and are meant to stay complementary;
            // changing one without the other puts the bar in an inconsistent state.
            SetProperty(() => IsOnline, isOnline);
            SetProperty(() => IsOffline, !isOnline);
        }

        /// <summary>
        ///   Updates the UI function on the communication state.
        /// </summary>
        /// <param name="value">New state.</param>
        public void UpdateConnectionState(DtmConnectionState value)
        {
            SetProperty(() => DtmConnectionState, value);
        }

        /// <summary>
        ///   Updates progress animation for communication state.
        /// </summary>
        public void UpdateCommunicationProgress()
        {
            // While offline the angle is not advanced, so the progress icon holds still at its
            // last angle.
            if (IsOnline)
            {
                _RotationAngle += 55;
                SetProperty(() => CommunicationProgressAngle, _RotationAngle);
            }
        }

        /// <summary>
        ///   Updates the UI function on the transaction state of the instance dataset.
        /// </summary>
        /// <param name="datasetTransactionState">New state.</param>
        public void UpdateUiFunctionDataSource(FdiDtm.DatasetManagement.DatasetTransactionState datasetTransactionState)
        {
            // the UiFunctionDataSource can be only offline-offline, offline-online, online-offline and online-online
            if (datasetTransactionState == FdiDtm.DatasetManagement.DatasetTransactionState.Started)
            {
                // A started transaction locks the source: the device when online, the dataset when offline.
                SetProperty(() => UiFunctionDataSource,
                            IsOnline
                                ? Managers.DatasetManagement.UiFunctionDataSource.DeviceLocked
                                : Managers.DatasetManagement.UiFunctionDataSource.DatasetLocked);
            }
            else
            {
                // Otherwise the source is the device when online and the dataset when offline, which
                // makes four possible outcomes.
                SetProperty(() => UiFunctionDataSource,
                            IsOnline
                                ? Managers.DatasetManagement.UiFunctionDataSource.Device
                                : Managers.DatasetManagement.UiFunctionDataSource.Dataset);
            }
        }

        /// <summary>
        ///   Updates the UI function on the state of the instance dataset.
        /// </summary>
        /// <param name="value">New state.</param>
        public void UpdateStateOfInstanceDataSet(DatasetState value)
        {
            SetProperty(() => DatasetState, value);
        }

        /// <summary>
        ///   Updates the device health state.
        /// </summary>
        /// <param name="value">New health state.</param>
        public void UpdateDeviceHealth(DeviceHealth value)
        {
            SetProperty(() => DeviceHealth, value);
        }
        #endregion

        #region constructor

        /// <summary>
        ///   Creates a new instance of this class.
        /// </summary>
        /// <param name="env">Instance environment.</param>
        protected GuiAdapterViewModel(IGuiAdapterEnvironment env) : base(env)
        {
            // Must be created first, because every SetProperty call below and the PropertyChanged
            // accessors go through this provider.
            PropertyChangedNotificationProvider = new PropertyChangedNotificationProvider(this);

            SetProperty(() => IsOnline, false);
            SetProperty(() => IsEnabled, true);
            // Alize comes from the base class, which receives env before this body runs.
            SetProperty(() => Localizer, Alize);
            SetProperty(() => Actions, new System.Collections.ObjectModel.ObservableCollection<System.Windows.Input.ICommand>());
            
            // Runs last, after the provider and the base environment are ready.
            InitializeStatusBar();
        }
        #endregion

        ///<summary>
        /// Implements Localization
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ILocalizer Localizer { get; set; }

        /// <summary>
        ///   Indicates whether DTM is connected to device or not.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsOnline
        {
            get => _IsOnline;
            set => _IsOnline = value;
        }

        /// <summary>
        ///   Indicates whether DTM is enabled or not.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => _IsEnabled = value;
        }

        /// <summary>
        ///   Gets the control object that represents details of the FDT function.
        ///   Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public object DtmFunctionControl { get; set; }




        #region methods

        /// <summary>
        /// The provider is disposed before the bound references are cleared, and the base release
        /// comes last so Env stays usable until the end.
        /// </summary>
        public override void Release()
        {
            PropertyChangedNotificationProvider.Dispose();
            Actions = null;
            DtmFunctionControl = null;
            Localizer = null;
            base.Release();
        }



        #endregion

        /// <summary>
        /// Gets or sets the Actions. Property is referenced by renderer in DTM function via data-binding.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public System.Collections.ObjectModel.ObservableCollection<System.Windows.Input.ICommand> Actions { get; set; }

        

        /// <summary>
        ///   Updates the UI function on the enabled/disabled state.
        /// </summary>
        /// <param name="enabled">New enabled/disabled state.</param>
        public void UpdateEnabledState(bool enabled)
        {
            SetProperty(() => IsEnabled, enabled);
        }
        #region notify-property-changed support

        PropertyChangedNotificationProvider PropertyChangedNotificationProvider { get; }

        /// <summary>
        ///   Property changed event handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions are forwarded, so listeners are held by the provider and are dropped
            // when it is disposed.
            add { PropertyChangedNotificationProvider.PropertyChanged += value; }
            remove { PropertyChangedNotificationProvider.PropertyChanged -= value; }
        }

        protected bool SetProperty<T>(Expression<Func<T>> property, T value)
        {
            return PropertyChangedNotificationProvider.SetProperty(property, value);
        }


        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedNotificationProvider.OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChangedNotificationProvider.OnPropertyChanged(property);
        }

        #endregion
    }

}
