using Fdi.Ui.Common.Utilities;
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Layout;
using System;
using System.Windows;

namespace Fdi.Ui.Presentation
{
    /// <summary>
    /// Associates information required to manage device window.
    /// </summary>
    class WindowInfo : IDisposable
    {
        /// <summary>
        /// Root <see cref="ViewModelBase"/> object.
        /// </summary>
        private ViewModelBase _viewModel;

        /// <summary>
        /// Creates a new <see cref="WindowInfo"/> object.
        /// </summary>
        /// <param name="nodePath">node path that this window corresponds to.</param>
        /// <param name="isModal">whether the window is modal or nor. Must be compared to window's ability to be modal.</param>
        /// <param name="deviceWindow">the <see cref="IDeviceWindowBase"/> window object.</param>
        /// <param name="hasDedicatedDeviceContext">the kind of window this is.</param>
        internal WindowInfo(string nodePath, bool isModal, IDeviceWindowBase deviceWindow, bool hasDedicatedDeviceContext)
        {
            NodePath = nodePath;
            IsModal = isModal;
            DeviceWindow = deviceWindow;
            HasDedicatedDeviceContext = hasDedicatedDeviceContext;
        }

        /// <summary>
        /// Node path that this window corresponds to.
        /// </summary>
        public string NodePath { get; }

        /// <summary>
        /// Whether this window is modal or not.
        /// </summary>
        public bool IsModal { get; }


        /// <summary>
        /// Device window.
        /// </summary>
        public IDeviceWindowBase DeviceWindow { get; }

        /// <summary>
        /// Whether the window has dedicated device context or not.
        /// </summary>
        public bool HasDedicatedDeviceContext { get; }

        /// <summary>
        /// The root <see cref="ViewModelBase"/> that this window contains for showing device UI.
        /// </summary>
        internal ViewModelBase ViewModel
        {
            get => _viewModel;
            set
            {
                // Setting a new view model does not unsubscribe the previous one, and Dispose only
                // detaches the current one.
                _viewModel = value;
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += ViewModelPropertyChanged;
                    // The title and tooltip are pushed once on assignment, because change
                    // notifications only cover later edits.
                    UpdateWindowTitleAndTooltip();
                }
            }
        }

        /// <summary>
        /// The <see cref="FrameworkElement"/> in native OS view stack that displays the <see cref="ViewModel"/>
        /// </summary>
        internal FrameworkElement View { get; set; }

        /// <summary>
        /// Device context to bind TUI in this window to. If this object
        /// is null for Dedicated Device Context window,
        /// the device context must be created in OnWindowCreated notification.
        /// </summary>
        internal DeviceContext DeviceContext { get; set; }

        /// <summary>
        /// <see cref="SingleLayoutItemViewModel"/> representing root node of the TUI
        /// </summary>
        internal SingleLayoutItemViewModel SingleLayoutItemViewModel { get; set; }

        /// <summary>
        /// Event on SingleLayoutItemViewModel that needs to be subscribed
        /// to be notified of its disposal in order to close the window.
        /// </summary>
        internal EventHandler SingleLayoutItemViewModelDisposedEventHandler { get; set; }

        /// <summary>
        /// Indicates whether the window is being closed currently or not.
        /// PreviewClose creates multiple calls to RequestClose on user interaction; this flag is used
        /// to prevent further invocations of RequestClose if the first one is to close the window anyway.
        /// </summary>
        internal bool IsClosing { get; set; }

        /// <summary>
        /// Reports propertychanged to window, if necessary
        /// </summary>
        /// <param name="sender">sender of the change (typically root <see cref="ViewModelBase"/>)</param>
        /// <param name="e">property change arguments</param>
        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Label and Help changes reach the window; all other property changes are
            // ignored.
            if (e.PropertyName == nameof(ViewModelBase.Label))
            {
                DeviceWindow.Title = _viewModel.Label;
            }

            if (e.PropertyName == nameof(ViewModelBase.Help))
            {
                DeviceWindow.ToolTip = _viewModel.Help;
            }
        }

        /// <summary>
        /// Workaround for RepeaterRowItem binding currently being done to property changes with StaticDeviceContext.
        /// </summary>
        private void UpdateWindowTitleAndTooltip()
        {
            DeviceWindow.Title = _viewModel.Label;
            DeviceWindow.ToolTip = _viewModel.Help;
        }

        public void Dispose()
        {
            if (_viewModel != null)
            {
                // Detaching the handler stops the view model from keeping this object and its
                // window alive.
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
            }
        }
    }
}
