using System;
using System.Windows.Input;
using System.Windows.Threading;

using Fdi.Dtm;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using System.Windows.Media;
using System.Windows;
using Fdi.Ui.ViewModel.Layout;
using Fdi.Ui.Common;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;

namespace Fdi.Ui.ViewModel.Content
{
    using ResourceKey = Fdi.Ui.View.ResourceKey;
    /// <summary>
    /// View model for a plugin link that launches the plugin UI through the UIP manager.
    /// </summary>
    internal sealed class PluginViewModel : ViewModelBase, IPluginViewModel
    {
        /// <summary>
        /// The <see cref="PluginT"/> item represented by this <see cref="PluginViewModel"/>
        /// </summary>
        private readonly Fdi.Ui.DataModel.PluginT _uidPlugin;

        private readonly LayoutViewModelBase _parentViewModel;

        private readonly IUipManager _uipManager;

        private readonly IUidRendererState _rendererState;

        /// <summary>
        /// Command to launch the instance of the UIP represented by this
        /// view model.
        /// </summary>
        ICommand _launchUipCommand;

        /// <summary>
        /// Specifies whether the plugin is visible
        /// </summary>
        bool _isVisible = false;

        /// <summary>
        /// Default plugin icon
        /// </summary>
        ImageSource _pluginIcon;

        /// <summary>
        /// Display options.
        /// If the UI for this plugin was displayed in the edit display
        /// with <see cref="DisplayOptions.DisableUi"/> this member will reflect it.
        /// </summary>
        DisplayOptions _displayOptions;

        internal PluginViewModel(IUidRendererState rendererState, Fdi.Ui.DataModel.PluginT plugin, LayoutViewModelBase parentViewModel)
            : base(rendererState)
        {
            _uidPlugin = plugin;
            _parentViewModel = parentViewModel;
            // The UIP manager is captured once at construction, so later changes on the renderer
            // state are not picked up.
            _uipManager = rendererState.DeviceInstanceUiManager.UipManager;
            _rendererState = rendererState;
            Label = plugin.Label;
            Help = plugin.Help;
            _isVisible = (!plugin.VisibilitySpecified || plugin.Visibility);
            _launchUipCommand = new DelegateCommand(ExecuteLaunchUip, CanExecuteLaunchUip);
            // The icon comes from localized resources; the 'as' cast leaves it null if the
            // resource is not an ImageSource.
            _pluginIcon = LocalizedResources[ResourceKey.PluginIconKey] as ImageSource;
        }

        /// <summary>
        /// Update the instance of <see cref="PluginViewModel"/> with new <see cref="DataModel.PluginT"/>.
        /// </summary>
        /// <param name="updatedLayout">Updated layout item</param>
        internal override void Update(object updatedLayout)
        {
            DataModel.PluginT updatedPlugin = updatedLayout as DataModel.PluginT;
            if (updatedPlugin == null)
            {
                // A null argument also throws here through GetType.
                Trace(Frame.TraceEventTypes.Error, "Layout update for action is of unexpected type {0}. ", updatedLayout.GetType());
                return;
            }
            IsVisible = (!updatedPlugin.VisibilitySpecified || updatedPlugin.Visibility);
            base.Update(updatedLayout);
        }

        /// <summary>
        /// The parent view model
        /// </summary>
        public ILayoutViewModelBase ParentViewModel
        {
            get { return _parentViewModel; }
        }

        /// <summary>
        /// Command to launch UIP represented by this instance.
        /// </summary>
        public ICommand LaunchUipCommand
        {
            get { return _launchUipCommand; }
        }

        /// <summary>
        /// Whether tool tip can be displayed
        /// </summary>
        public bool IsEnabled
        {
            // Both access restriction and DisableUi disable the plugin; the command itself always
            // reports executable.
            get { return !IsAccessRestricted && (_displayOptions & DisplayOptions.DisableUi) != DisplayOptions.DisableUi; }
        }

        /// <summary>
        /// Is plugin visible
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged("IsVisible"); OnPropertyChanged("Visibility"); }
        }

        /// <summary>
        /// Plugin visibility
        /// </summary>
        public Visibility Visibility
        {
            get { return _isVisible ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// Default plugin icon
        /// </summary>
        public ImageSource PluginIcon
        {
            get { return _pluginIcon; }
            set
            {
                if (!object.ReferenceEquals(_pluginIcon, value))
                {
                    _pluginIcon = value;
                    OnPropertyChanged("PluginIcon");
                }
            }
        }

        /// <summary>
        /// Display options.
        /// If the UI for this plugin was displayed in the edit display
        /// with <see cref="DisplayOptions.DisableUi"/> this member will reflect it.
        /// </summary>
        public DisplayOptions DisplayOptions
        {
            get { return _displayOptions; }
            set
            {
                // Must be set on the owner thread; IsEnabled is raised because it depends on
                // DisableUi.
                OwnerThread.VerifyAccess();
                _displayOptions = value;
                OnPropertyChanged("DisplayOptions");
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Checks whether the command to launch UIP can be executed.
        /// </summary>
        /// <param name="parameter">Intended parameter; not used</param>
        /// <returns>A value of true</returns>
        private bool CanExecuteLaunchUip(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Launches UIP represented by this instance.
        /// </summary>
        /// <param name="parameter">Intended parameter; not used</param>
        private void ExecuteLaunchUip(object parameter)
        {
            try
            {
                Guid id = new Guid(_uidPlugin.Identifier);
                // Inside a modal layout the plugin must open modally as well; a null parent opens
                // it non-modally.
                if (_parentViewModel != null && _parentViewModel.LayoutContext.IsModal)
                {
                    _uipManager.BeginOpenDtmUiModal(id, _uidPlugin.Label, _uidPlugin.Help, _rendererState.Context,
                        _rendererState.TraceLevel, _rendererState.CurrentCountry, _rendererState.CurrentCulture, (IAsyncResult asyncResult) =>
                        {
                            LaunchUipFinished(asyncResult, true);
                        }, null);
                }
                else
                {
                    _uipManager.BeginOpenDtmUi(id, _uidPlugin.Label, _uidPlugin.Help, _rendererState.Context, _rendererState.TraceLevel,
                        _rendererState.CurrentCountry, _rendererState.CurrentCulture, (IAsyncResult asyncResult) =>
                        {
                            LaunchUipFinished(asyncResult, false);
                        }, null);
                }
            }
            catch (Exception ex)
            {
                // Bad identifiers and launch failures are reported through the renderer instead of
                // being thrown to the command caller.
                _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(ex, false));
            }
        }

        /// <summary>
        /// The modal flag selects the End call that matches the Begin call used.
        /// </summary>
        private void LaunchUipFinished(IAsyncResult asyncResult, bool isModal)
        {
            _rendererState.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                try
                {
                    if (isModal)
                    {
                        _uipManager.EndOpenDtmUiModal(asyncResult);
                    }
                    else
                    {
                        _uipManager.EndOpenDtmUi(asyncResult);
                    }
                }
                catch (Exception ex)
                {
                    _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(ex, false));
                }
            }));
        }
    }
}
