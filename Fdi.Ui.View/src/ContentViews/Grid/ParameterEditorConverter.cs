using System;
using System.Globalization;
using System.Windows.Data;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.ContentViews.Grid
{
    /// <summary>
    /// Gives a grid cell that edits a parameter the value editor of a ParameterView (label and unit
    /// columns closed), so that a cell runs the same modification steps as a parameter of a layout.
    /// </summary>
    internal sealed class ParameterEditorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IParameterViewModelBase parameterViewModel
                ? new ParameterView(parameterViewModel) { LabelLength = 0, UnitLength = 0 }
                : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
