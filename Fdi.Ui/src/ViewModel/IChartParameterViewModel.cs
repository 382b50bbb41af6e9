using Fdi.DeviceAccess;
using Fdi.Dtm;
using Fdi.Frame.Ui;
using Fdi.Ui.DataModel;
using System.Windows;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a chart parameter View Model interface.
    /// </summary>
    public interface IChartParameterViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the parameter referenced by this view used to draw data for the chart.
        /// </summary>
        /// <value>The u id parameter.</value>
        ParameterT UidParameter { get; }

        /// <summary>
        /// Gets the path of the UIP VariableT in the CollectionsT hierarchy.
        /// </summary>
        string NodePath { get; }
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
        /// Gets the display format.
        /// </summary>
        /// <value> The display format. </value>
        string DisplayFormat { get; }
        /// <summary>
        /// Gets the unit.
        /// </summary>
        /// <value> The unit. </value>
        string Unit { get; }

        /// <summary>
        /// Gets a hint about the variable type, such as Input, Output, etc.
        /// </summary>
        /// <value> The handling. </value>
        HandlingT Handling { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value> The value. </value>
        double Value { get; }

        /// <summary> Gets the status code. </summary>
        /// <value> The status code. </value>
        Fdi.DeviceAccess.StatusCode StatusCode { get; }

        /// <summary>
        /// Gets the status information.
        /// </summary>
        /// <value> Information describing the status. </value>
        string StatusInfo { get; }

        /// <summary>
        /// Gets the state of the change.
        /// </summary>
        /// <value> The state of the change. </value>
        ChangeState ChangeState { get; }

        /// <summary>
        /// Gets the change state tool tip text.
        /// </summary>
        /// <value> The change state tool tip text. </value>
        string ChangeStateToolTipText { get; }

        /// <summary>
        /// Gets the color of the change state tool tip text.
        /// </summary>
        /// <value> The color of the change state tool tip text. </value>
        System.Windows.Media.Brush ChangeStateToolTipTextColor { get; }

        /// <summary>
        /// Gets the color of the change state.
        /// </summary>
        /// <value> The color of the change state. </value>
        System.Windows.Media.Brush ChangeStateColor { get; }

        /// <summary>
        /// Gets or sets the change state image.
        /// </summary>
        /// <value> The change state image. </value>
        object ChangeStateImage { get; set; }

        /// <summary>
        /// Gets or sets the options for controlling the display.
        /// </summary>
        /// <value> The display options. </value>
        DisplayOptions DisplayOptions { get; set; }

    }
}
