using System;
using Fdi.Ui.DataModel;

namespace Fdi.Ui.View
{
    /// <summary>
    /// Width rules of the layout views shared by the panels and their controls.
    /// </summary>
    internal static class LayoutUtility
    {
        /// <summary>The narrowest input field.</summary>
        internal const double MinimumFieldWidth = 100;

        /// <summary>The width given to one character of a value, with the field's padding added once.</summary>
        internal const double CharacterWidth = 7;
        internal const double FieldPadding = 12;

        /// <summary>
        /// The width of a parameter's input field: room for as many characters as its UI template
        /// allows, or else as its current display value has; never below the minimum field width nor
        /// above maximumWidth.
        /// </summary>
        public static double GetFieldWidth(double maximumWidth, ParameterT parameter)
        {
            var characters = 0.0;
            if (parameter?.UITemplate != null && parameter.UITemplate.UiTemplateSizeSpecified)
            {
                characters = Convert.ToDouble(parameter.UITemplate.UiTemplateSize);
            }
            else if (parameter?.DisplayValue != null)
            {
                characters = parameter.DisplayValue.ToString().Length;
            }

            var width = characters * CharacterWidth + FieldPadding;
            return Math.Min(maximumWidth, Math.Max(MinimumFieldWidth, width));
        }
    }
}
