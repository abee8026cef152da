using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SetProjectBasePoint.WPF
{
    /// <summary>
    /// The coordinate-system list of the main window: an editable combo box whose list keeps only
    /// the items whose text holds what the user typed.
    /// </summary>
    public class FilterableComboBox : ComboBox
    {
        public FilterableComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) =>
            {
                string text = Text ?? string.Empty;
                Items.Filter = item => SelectedItem == item || (item?.ToString() ?? string.Empty).IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0;
                IsDropDownOpen = IsKeyboardFocusWithin;
            }));
        }
    }
}
