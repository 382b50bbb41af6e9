/*
 * Writes one failed parameter into a StringBuilder as localized "key: 'value'" lines and returns
 * the same builder, so callers can chain several parameters into one text. For a parameter named
 * X, labelled Y, with error E, the lines are Name: 'X', Label: 'Y' and Error: 'E', followed by an
 * empty line.
 */
using System.Linq;
using System.Text;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FdiLayer;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer.Extensions
{
    static class EditContextActionFailedExceptionExtension
    {
        public static StringBuilder AppendParameter(this StringBuilder builder, FailedParameter parameter, ZenbeFen.FdiDtm.Core.ILocalizer alize)
        {
            builder.Append(ILocalizerExtensions.Loc("Name", alize));
            builder.Append(": ");
            builder.Append("'");
            builder.Append(parameter.Name);
            builder.Append("'");

            builder.Append(System.Environment.NewLine);
            builder.Append(ILocalizerExtensions.Loc("Label", alize));
            builder.Append(": ");
            builder.Append("'");
            builder.Append(parameter.Label);
            builder.Append("'");

            // Without an error message the block has only the name and label lines.
            if (!string.IsNullOrEmpty(parameter.ErrorMessage))
            {
                builder.Append(System.Environment.NewLine);
                builder.Append(ILocalizerExtensions.Loc("Error", alize));
                builder.Append(": ");
                builder.Append("'");
                builder.Append(parameter.ErrorMessage);
                builder.Append("'");
            }
            // Two line breaks leave one blank line between consecutive parameter blocks.
            builder.Append(System.Environment.NewLine);
            builder.Append(System.Environment.NewLine);
            return builder;
        }
    }
}
