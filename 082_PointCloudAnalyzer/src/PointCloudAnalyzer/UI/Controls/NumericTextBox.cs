using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace PointCloudAnalyzer.UI.Controls
{
    /// <summary>
    /// Class NumericTextBox.
    /// Implements the <see cref="System.Windows.Controls.TextBox" />
    /// </summary>
    /// <seealso cref="System.Windows.Controls.TextBox" />
    public class NumericTextBox : TextBox
    {
        public NumericTextBox() : base()
        {
            this.PreviewTextInput += this.NumericTextBox_PreviewTextInput;
            this.PreviewKeyDown += this.NumericTextBox_PreviewKeyDown;
        }
        /// <summary>
        /// Numerics the text box preview text input.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs" /> instance containing the event data.</param>
        private void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Text is blocked when it matches the pattern, so the pattern lists the characters to
            // reject, not the ones to allow.
            Regex regex = new Regex(ResourceStrings.Decrypt(1498861297));
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Numerics the text box preview key down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void NumericTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space produces no TextInput event, so it is filtered here on key down instead.
            e.Handled = e.Key == Key.Space;
        }
    }
}
