/*
 * A WPF text box that rejects any typed text matching a pattern from the resource strings. It
 * blocks the space key separately through key events.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

internal sealed class NumericOnlyTextBox : TextBox
{
    public NumericOnlyTextBox()
    {
        PreviewTextInput += HandleTextInput;
        PreviewKeyDown += HandleKeyDown;
    }

    private void HandleTextInput(object a, TextCompositionEventArgs b)
    {
        var c = new Regex(ResourceStrings.GetString(
            1498861282));
        b.Handled = c.IsMatch(b.Text);
    }

    private void HandleKeyDown(object a, KeyEventArgs b)
    {
        b.Handled = b.Key == Key.Space;
    }
}
