using System.Collections.ObjectModel;
using System.Windows.Media;
using Fdi.Ui.DataModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a chart source View Model interface.
    /// <para>
    /// A source represents a series of data points  along a given vertical scale.
    /// </para>
    /// </summary>
    public interface IChartSourceViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the name of the source as configured in the UID data.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a value indicating whether the line is currently visible. Defaults to true.
        /// <para>
        /// Not all BUs allow a user to change the visibility of a source.
        /// </para>
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Gets a value indicating whether the line should be emphasized.
        /// In most cases, this will be displayed as a thicker line.
        /// This property was previously known as Significant.
        /// </summary>
        bool Emphasis { get; }

        /// <summary>
        /// Gets the name of the color the UIP shall display for the line, such as “Red,” “Green,” and
        /// “Blue.” A UIP is not required to support this value or show the source’s data if this value
        /// is not supported.
        /// </summary>
        string LineColorName { get; }

        /// <summary>
        /// Gets the color the UIP shall display for the line as an RGB color value. This setting RGB
        /// color configuration takes precedence over the specified LineColorName setting. A UIP shall
        /// not support this value if the LineColorName value was supported or the BU does not support
        /// arbitrary color values. A UIP shall not show the source’s data if this value is not
        /// supported. This value may be null.
        /// </summary>
        Color? LineColor { get; }

        /// <summary>
        /// Gets the line type for the source.  This value may be null, in which case the UIP should
        /// choose the value to display.
        /// </summary>
        LineTypeT? LineType { get; }

        /// <summary>
        /// Gets the vertical axis defining the scale and values presented by the source.
        /// </summary>
        IAxisViewModel VerticalAxis { get; }

        /// <summary>
        /// Gets the parameters supporting this source.
        /// </summary>
        ReadOnlyObservableCollection<IChartParameterViewModel> Parameters { get; }
    }
}
