/*
 * Picks the data template a grid cell uses for a value by looking up named DataTemplate resources
 * from the cell's container. For parameter view models, the choice follows UiTemplateType and then
 * IsEnabled, giving a read-only display template or an editing template. For string, octet and
 * numeric kinds, a shared helper chooses between a plain template and one with options. Variant
 * view models get one fixed template, and anything else gets the null template.
 */
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel;
using Fdi.Ui.View.LayoutViews.Table;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui.View.TemplateSelectors
{
  /// <summary>
  /// Thiss class selects the apropiate data template to be used for rendering of the item view of the grid view,
  /// depending on the type of the ViewModelBase instance, which in this case should be IParameterViewModelBase implementor .
  /// </summary>
  internal class GridViewCellEdittingTemplateSelector : DataTemplateSelector
  {
    /// <summary>
    /// Disabled parameters get display templates and enabled ones get edit templates, except
    /// Password, which always gets its edit template. Null is returned when the container is not a
    /// FrameworkElement, or when the view model does not implement the interface its UiTemplateType
    /// calls for.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // Resources are looked up starting from the container, so each named template must be
      // reachable from it through the element tree or the application resources. FindResource
      // throws when a key is not found.
      FrameworkElement element = container as FrameworkElement;
      if (element == null) return null;

      if (item is IParameterViewModelBase parameterViewModel)
      {
        switch (parameterViewModel.UiTemplateType)
        {
          case Fdi.Ui.ViewModel.UiTemplateType.Enumerated:
            if (!parameterViewModel.IsEnabled) return element.FindResource("EnumeratedParameterCellDataTemplate") as DataTemplate;
            return element.FindResource("EnumeratedParameterCellEditDataTemplate") as DataTemplate;

          case Fdi.Ui.ViewModel.UiTemplateType.BitEnumeration:
            if (!parameterViewModel.IsEnabled) return element.FindResource("BitEnumerationParameterCellDataTemplate") as DataTemplate;
            else
            {
              // Example: an enabled bit enumeration whose Class includes DIAGNOSTIC gets the
              // diagnostic edit template. With no Class value, or without that flag, it falls
              // through to the normal bit enumeration edit template.
              if (parameterViewModel.Class.HasValue)
              {
                if (parameterViewModel.Class.Value.HasFlag(ParameterClassT.DIAGNOSTIC)) return element.FindResource("DiagnosticBitEnumerationParameterCellEditDataTemplate") as DataTemplate;
              }
              return element.FindResource("BitEnumerationParameterCellEditDataTemplate") as DataTemplate;
            }

          case Fdi.Ui.ViewModel.UiTemplateType.Date:
          case Fdi.Ui.ViewModel.UiTemplateType.Time:
          case Fdi.Ui.ViewModel.UiTemplateType.TimeDuration:
          // Date, time, duration and pixel coordinate or dimension values all share the date and
          // time cell templates.
          case Fdi.Ui.ViewModel.UiTemplateType.PixelCoordinate:
          case Fdi.Ui.ViewModel.UiTemplateType.PixelDimensions:
            if (!parameterViewModel.IsEnabled) return element.FindResource("DateTimeParamterCellDataTemplate") as DataTemplate;
            return element.FindResource("DateTimeParamterCellEditDataTemplate") as DataTemplate;

          // There is no IsEnabled check here, so a disabled password parameter still gets the edit
          // template.
          case Fdi.Ui.ViewModel.UiTemplateType.Password:
            return element.FindResource("PasswordParameterCellEditDataTemplate") as DataTemplate;

          case Fdi.Ui.ViewModel.UiTemplateType.Boolean:
            if (!parameterViewModel.IsEnabled) return element.FindResource("BooleanParameterCellDataTemplate") as DataTemplate;
            return element.FindResource("BooleanParameterCellEditDataTemplate") as DataTemplate;

          case Fdi.Ui.ViewModel.UiTemplateType.String:
          case Fdi.Ui.ViewModel.UiTemplateType.AsciiString:
          case Fdi.Ui.ViewModel.UiTemplateType.RGBString:
          case Fdi.Ui.ViewModel.UiTemplateType.BitString:
          case Fdi.Ui.ViewModel.UiTemplateType.BooleanString:
          // The Null template type is handled like the string kinds.
          case Fdi.Ui.ViewModel.UiTemplateType.Null:
            if (parameterViewModel is IStringParameterViewModel stringParameter)
            {
              // Options only matter while editing. A disabled string parameter that has Options
              // still gets the plain edit template.
              bool selectTemplateWithOptions = ((stringParameter.Options != null) && (stringParameter.IsEnabled == true));
              return GetStringOrNumericParameterDataTemplate(selectTemplateWithOptions, element);
            }
            // The template type names a string kind but the view model is not an
            // IStringParameterViewModel, so no template is chosen.
            return null;
          case Fdi.Ui.ViewModel.UiTemplateType.Octet:
            if (parameterViewModel is IOctetParameterViewModel)
            {
              //Octet parameters are not allowed to have options
              bool selectTemplateWithOptions = false;
              return GetStringOrNumericParameterDataTemplate(selectTemplateWithOptions, element);
            }
            return null;
          case Fdi.Ui.ViewModel.UiTemplateType.Float:
          case Fdi.Ui.ViewModel.UiTemplateType.Integer:
          case Fdi.Ui.ViewModel.UiTemplateType.UnsignedInteger:
          case Fdi.Ui.ViewModel.UiTemplateType.Default:
            if (parameterViewModel is INumericParameterViewModel numericParameter)
            {
              // Example: a Float parameter with Options set and IsEnabled true gets
              // StringOrNumericParameterWithOptionsCellEditDataTemplate. The same parameter with
              // Options null gets StringOrNumericParameterCellEditDataTemplate.
              bool selectTemplateWithOptions = ((numericParameter.Options != null) && (numericParameter.IsEnabled == true));
              return GetStringOrNumericParameterDataTemplate(selectTemplateWithOptions, element);
            }
            return null;
          default:
            return null;
        }
      }
      else if (item is Fdi.Ui.ViewModel.IVariantViewModel)
      {
        return element.FindResource("VariantDataTemplate") as DataTemplate;
      }
      // Any other item, including a null item, gets NullDataTemplate.
      return element.FindResource("NullDataTemplate") as DataTemplate;
    }

    /// <summary>
    /// Gets the appropiate data template for the given numeric parameter, depending on whether this parameter has an enumerated options / ranged stuff description or not
    /// </summary>
    /// <param name="selectTemplateWithOptions">Choose options control or just textbox to represent values of the property (option list present or not)</param>
    /// <param name="parent">Container of the data template</param>
    /// <returns></returns>
    private DataTemplate GetStringOrNumericParameterDataTemplate(bool selectTemplateWithOptions, FrameworkElement parent)
    {
      // String, octet and numeric cells share these two templates, so the choice rests only on the
      // flag the caller computed.
      if (!selectTemplateWithOptions)
      {
        return parent.FindResource("StringOrNumericParameterCellEditDataTemplate") as DataTemplate;
      }
      return parent.FindResource("StringOrNumericParameterWithOptionsCellEditDataTemplate") as DataTemplate;
    }
  }
}
