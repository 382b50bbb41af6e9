using Fdi.DeviceAccess;
using Fdi.Dtm;
using Fdi.Frame.Ui;
using Fdi.Ui.DataModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a changed state information interface.
    /// </summary>
    public interface IChangeStateInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the status code information - this can be either a configured value if the
        /// <see cref="DisplayMessageRuleBase"/> was null, or it will return the masked StatusCode if a
        /// DisplayMessageRuleBase was defined. When this value is configured, the mask shall be applied
        /// prior to the rule lookup to simplify specification of rules.
        /// </summary>
        /// <value> The status code. </value>
        Fdi.DeviceAccess.StatusCode StatusCode { get; }
        /// <summary> Gets the status information. </summary>
        /// <value> Information describing the status. </value>
        string StatusInfo { get; }

        /// <summary>
        /// Gets the state of the change.
        /// </summary>
        /// <value>The state of the change.</value>
        ChangeState ChangeState { get; }
        /// <summary>
        /// Gets the change state tool tip text.
        /// </summary>
        /// <value>The change state tool tip text.</value>
        string ChangeStateToolTipText { get; }
        /// <summary>
        /// Gets the color of the change state tool tip text.
        /// </summary>
        /// <value>The color of the change state tool tip text.</value>
        Brush ChangeStateToolTipTextColor { get; }
        /// <summary>
        /// Gets the color of the change state.
        /// </summary>
        /// <value>The color of the change state.</value>
        Brush ChangeStateColor { get; }
        /// <summary>
        /// Gets or sets the change state image.
        /// </summary>
        /// <value>The change state image.</value>
        object ChangeStateImage { get; set; }

        /// <summary>
        /// Gets or sets the options for controlling the display.
        /// </summary>
        /// <value> The display options. </value>
        DisplayOptions DisplayOptions { get; set; }
    }
}
