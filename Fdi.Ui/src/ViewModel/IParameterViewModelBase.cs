using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm;
using Fdi.Ui.DataModel;
using System;
using System.Windows;
using System.Windows.Media;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a parameter view model base interface.
    /// </summary>
    public interface IParameterViewModelBase : IContentViewModelBase, IItemWithChangeState
    {
        /// <summary>
        /// Gets the current layout context.
        /// </summary>
        /// <value>The layout context.</value>
        UidLayoutContext LayoutContext { get; }
        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <value>The UID parameter.</value>
        ParameterT UidParameter { get; }
        /// <summary>
        /// Gets the type of the UI template.
        /// </summary>
        /// <value>The type of the UI template.</value>
        UiTemplateType UiTemplateType { get; }
        /// <summary>
        /// Gets the size of the template.
        /// </summary>
        /// <value>The size of the template.</value>
        int TemplateSize { get; }
        /// <summary>
        /// Gets the parameter label.
        /// </summary>
        /// <value>The parameter label.</value>
        string ParameterLabel { get; }
        /// <summary>
        /// Gets a value indicating whether this instance is label visible.
        /// </summary>
        /// <value><c>true</c> if this instance is label visible; otherwise, <c>false</c>.</value>
        bool IsLabelVisible { get; }
        /// <summary>
        /// Gets the label visibility.
        /// </summary>
        /// <value>The label visibility.</value>
        Visibility LabelVisibility { get; }
        /// <summary>
        /// Gets a value indicating whether this instance is value visible.
        /// </summary>
        /// <value><c>true</c> if this instance is value visible; otherwise, <c>false</c>.</value>
        bool IsValueVisible { get; }
        /// <summary>
        /// Gets the value visibility.
        /// </summary>
        /// <value>The value visibility.</value>
        Visibility ValueVisibility { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is unit visible.
        /// </summary>
        /// <value><c>true</c> if this instance is unit visible; otherwise, <c>false</c>.</value>
        bool IsUnitVisible { get; }
        /// <summary>
        /// Gets the unit visibility.
        /// </summary>
        /// <value>The unit visibility.</value>
        Visibility UnitVisibility { get; }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        /// <value>The unit.</value>
        string Unit { get; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is focused.
        /// </summary>
        /// <value><c>true</c> if this instance is focused; otherwise, <c>false</c>.</value>
        bool IsFocused { get; set; }
        /// <summary>
        /// Gets the data type of this parameter.
        /// </summary>
        /// <value>The FDI data type.</value>
        DataType FdiDataType { get; }
        /// <summary>
        /// Gets a value indicating whether the value of this parameter is updating.
        /// </summary>
        /// <value><c>true</c> if this instance is updating server value; otherwise, <c>false</c>.</value>
        bool IsUpdatingServerValue { get; }

        /// <summary>
        /// Gets the status information.
        /// </summary>
        /// <value>Information describing the status.</value>
        string StatusInfo { get; }
        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>The status code.</value>
        Fdi.DeviceAccess.StatusCode StatusCode { get; }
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

        /// <summary>
        /// Gets the background.
        /// </summary>
        /// <value>The background.</value>
        Brush Background { get; }

        /// <summary>
        /// Gets a hint about the variable type, such as Input, Output, etc.
        /// </summary>
        /// <value> The handling. </value>
        HandlingT Handling { get; }

        /// <summary>
        /// Gets a value indicating whether this object is enabled.
        /// </summary>
        /// <value> True if this object is enabled, false if not. </value>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether this object is read only.
        /// </summary>
        /// <value> True if this object is read only, false if not. </value>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the parameter class.
        /// </summary>
        /// <value>the class</value>
        ParameterClassT? Class { get; }

        /// <summary>
        /// Gets the state of the modification.
        /// </summary>
        /// <value>The state of the modification.</value>
        ModificationState ModificationState { get; }

        /// <summary>
        /// Gets the modification failure.
        /// </summary>
        /// <value>The modification failure.</value>
        ModificationFailure ModificationFailure { get; }

        /// <summary>
        /// Notifies the Server the parameter is about to change. The Server acknowledges the
        /// notification if the request was accepted or provides an appropriate error status if the
        /// notification was not valid.
        /// </summary>
        /// <param name="continuation"> The continuation to execute on the UI thread when the
        /// modification has been generated or an exception was thrown.  See
        /// <see cref="Fdi.Ui.Presentation.ContinuationCallback"/>.</param>
        void PrepareModification(Action<Exception> continuation = null);

        /// <summary>
        /// Notifies the Server a value was edited and provides the new value along with a request to
        /// move the value into the into the Server’s Modification Buffer.
        /// </summary>
        /// <param name="newValue"> The new value. </param>
        /// <param name="continuation"> The continuation to execute on the UI thread when the
        /// modification has been generated or an exception was thrown.  See
        /// <see cref="Fdi.Ui.Presentation.ContinuationCallback"/>.</param>
        void CompleteModification(object newValue, Action<Exception> continuation = null);

        /// <summary>
        /// Notifies the Server that the modification is cancelled.  This is the opposite action of
        /// <see cref="PrepareModification"/>.
        /// </summary>
        void CancelModification();

        /// <summary>
        /// Notifies the Server that the modification has failed in the UI.  The Server updates the
        /// ChangeState appropriately.
        /// </summary>
        void FailModification();
    }
}
