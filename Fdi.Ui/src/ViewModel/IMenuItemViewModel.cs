using System;
using System.Windows;
using System.Windows.Input;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a menu item View Model interface.
    /// </summary>
    public interface IMenuItemViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets a value indicating whether this object is enabled.
        /// </summary>
        /// <value> True if this object is enabled, false if not. </value>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether this object is visible.
        /// </summary>
        /// <value> True if this object is visible, false if not. </value>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        /// <value> The visibility. </value>
        Visibility Visibility { get; }

        /// <summary>
        /// Gets the type of the menu item.
        /// </summary>
        /// <value> The type of the menu item. </value>
        MenuItemKind MenuItemKind { get; }

        /// <summary>
        /// Method to be called to initialize when starting to use the item in a menu layout. Currently
        /// this is used for the following purpose:
        ///   1. To update the UID server that it has UIP activated.
        ///   2. Trigger initial update of the layout for specific layout menu/item.
        /// </summary>
        /// <param name="continuation"> The continuation when the initialize usage is completed. True
        /// indicate successful while false otherwise.  This is useful when the new layout needs to be
        /// initilized after the initialization of previous layout is completed.</param>
        void InitializeUsage(Action<bool> continuation);

        /// <summary>
        /// Method to be called when an item has been selected.
        /// </summary>
        void ItemSelected();

        /// <summary>
        /// Gets the item selected command.
        /// </summary>
        /// <value> The item selected command. </value>
        ICommand ItemSelectedCommand { get; }

        /// <summary>
        /// Gets or sets the options for controlling the display.
        /// </summary>
        /// <value> The display options. </value>
        DisplayOptions DisplayOptions { get; set; }

        /// <summary>
        /// Method to be called to uninitialize when it is no longer using the item in a menu layout.
        /// Currently this is used for the following purpose:
        ///   1. To update the UID server that it has UIP uninitialized.
        /// </summary>
        void UninitializeUsage(Action continuation);
    }
}
