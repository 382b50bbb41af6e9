using Fdi.Ui.DataModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines an image view model interface.
    /// </summary>
    public interface IImageViewModel : IContentViewModelBase
    {
        /// <summary>
        /// Gets the type of the image link.
        /// </summary>
        /// <value> The type of the image link. </value>
        ImageLinkType ImageLinkType { get; }

        /// <summary> Gets a value indicating whether this image is inline. </summary>
        /// <value> True if this object is inline, false if not. </value>
        bool IsInline { get; }

        /// <summary>
        /// Gets the image alignment.
        /// </summary>
        /// <value> The image alignment. </value>
        HorizontalAlignment ImageAlignment { get; }

        /// <summary>
        /// Gets the execute link command.
        /// </summary>
        /// <value> The execute link command. </value>
        ICommand ExecuteLinkCommand { get; }

        /// <summary>
        /// Gets the source for the image.
        /// </summary>
        /// <value> The image source. </value>
        ImageSource ImageSource { get; }

        /// <summary>
        /// Gets the animated image source.
        /// </summary>
        /// <value> The animated image source. </value>
        ImageSource AnimatedImageSource { get; }

        /// <summary>
        /// Gets the image model.
        /// </summary>
        /// <value> The image model. </value>
        ImageT UidImage { get; }

        /// <summary>
        /// Gets or sets the options for controlling the display.
        /// </summary>
        /// <value> The display options. </value>
        DisplayOptions DisplayOptions { get; set; }
    }
}
