using Fdi.Dtm;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines an axis View Model interface.
    /// </summary>
    public interface IAxisViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value> The name. </value>
        string Name { get; }
        /// <summary>
        /// Gets the minimum.
        /// </summary>
        /// <value> The minimum. </value>
        double? Minimum { get; }

        /// <summary>
        /// Gets the maximum.
        /// </summary>
        /// <value> The maximum. </value>
        double? Maximum { get; }

        /// <summary>
        /// Gets or sets the view minimum along the axis supported by the UIP/BU.
        /// </summary>
        /// <value> The view minimum. </value>
        double? ViewMin { get; set; }

        /// <summary>
        /// Gets or sets the maximum visible value the UIP/BU supports for the axis.
        /// </summary>
        /// <value> The view maximum. </value>
        double? ViewMax { get; set; }

        /// <summary>
        /// Gets or sets the axis label that has been presented along the axis.
        /// </summary>
        /// <value> The axis label. </value>
        string AxisLabel { get; set; }

        /// <summary>
        /// Gets the units used when the values were stored in the Server.
        /// </summary>
        /// <value> The units. </value>
        string Units { get; }

        /// <summary>
        /// Gets a value indicating whether the axis uses linear scaling. When this value is false, the
        /// axis supports logarithmic scaling only. Defaults to true.  Note that this is independent of
        /// the ValueScale property in the DataModel.Parameter class;this property applies directly to
        /// the axis.
        /// <para>This property was previously part of the LogScale setting.</para>
        /// </summary>
        /// <value> True if linear, false if not. </value>
        bool Linear { get; }
    }
}
