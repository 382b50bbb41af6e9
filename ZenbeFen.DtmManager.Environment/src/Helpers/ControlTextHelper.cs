/*
 * Tells whether a WPF TextBlock shows less text than it holds, by reading back the characters of
 * the glyph runs it actually drew.
 */
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenbeFen.DtmManager.Environment.Helpers
{
    public static class ControlTextHelper
    {
        const char EllipsisSymbol = '\u2026';
        
        public static bool IsTextTrimmed(this TextBlock textBlock)
        {
            string displayedText = GetDisplayedText(textBlock);
            char lastDisplayedSymbol = displayedText.LastOrDefault();
            var allControlSymbols = textBlock.Text.Where(c => !char.IsControl(c)).ToArray();
            // The block counts as trimmed if fewer characters were drawn than Text has non-control
            // characters, or if the last drawn one is an ellipsis. Example: for "Hello world" (11)
            // drawn as "Hello…" (6), the result is true.
            return displayedText.Length < allControlSymbols.Length || lastDisplayedSymbol == EllipsisSymbol;
        }

        static string GetDisplayedText(this Visual textBlock)
        {
            var drawing = VisualTreeHelper.GetDrawing(textBlock);
            var stringBuilder = new StringBuilder();
            DefineDrawingText(drawing, stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Recurses through nested groups in child order, appending each glyph run's characters;
        /// other drawing types add nothing.
        /// </summary>
        static void DefineDrawingText(Drawing drawing, StringBuilder stringBuilder)
        {
            var glyphRunDrawing = drawing as GlyphRunDrawing;
            if (glyphRunDrawing != null)
            {
                var chars = glyphRunDrawing.GlyphRun.Characters.ToArray();
                stringBuilder.Append(chars);
                return;
            }

            var drawingGroup = drawing as DrawingGroup;
            if (drawingGroup == null)
                return;

            foreach (var drawingPart in drawingGroup.Children)
            {
                DefineDrawingText(drawingPart, stringBuilder);
            }
        }
    }
}
