/*
 * Builds FormattedText in Segoe UI with character ellipsis trimming, optionally bounded in width
 * and line count. Measure goes through the same Formatted call, so measured sizes match the drawn
 * text.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Texts drawn on the diagram and their size
    /// </summary>
    public static class TextMeasure
    {
        private static readonly Typeface Typeface = new Typeface("Segoe UI");

        public static FormattedText Formatted(string text, double size, double? maxWidth, int? maxLines)
        {
            // A null text becomes empty, so measuring null gives the size of an empty line.
            var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Typeface, size, Brushes.Black, 1.0)
            {
                Trimming = TextTrimming.CharacterEllipsis
            };

            // A width of zero or less is ignored and leaves the width unbounded.
            if (maxWidth.HasValue && maxWidth.Value > 0)
            {
                formatted.MaxTextWidth = maxWidth.Value;
            }

            if (maxLines.HasValue)
            {
                formatted.MaxLineCount = maxLines.Value;
            }

            return formatted;
        }

        public static Size Measure(string text, double size, double? maxWidth, int? maxLines)
        {
            var formatted = Formatted(text, size, maxWidth, maxLines);
            return new Size(formatted.Width, formatted.Height);
        }
    }
}
