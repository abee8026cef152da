/*
 * Fixed text box backgrounds: white for valid input and pale violet red for invalid input.
 */
using System.Windows.Media;

namespace PasteRailing.Common.Colors;

public static class TextBoxColors
{
    public static Brush ValidBrush => Brushes.White;
    public static Brush InvalidBrush => Brushes.PaleVioletRed;
}
