using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Fdi.Ui.ViewModel
{
    /// <summary> Interface for plugin view model. </summary>
    public interface IPluginViewModel : IContentViewModelBase
    {
        /// <summary> Gets a value indicating whether this object is enabled. </summary>
        /// <value> True if this object is enabled, false if not. </value>
        Boolean IsEnabled { get; }

        /// <summary> Gets or sets the plugin icon. </summary>
        /// <value> The plugin icon. </value>
        ImageSource PluginIcon { get; set; }

        /// <summary> Gets the launch u ip command. </summary>
        /// <value> The launch u ip command. </value>
        ICommand LaunchUipCommand { get;}

        /// <summary>
        /// Gets or sets the options for controlling the display.
        /// </summary>
        /// <value> The display options. </value>
        DisplayOptions DisplayOptions { get; set; }
    }
}
