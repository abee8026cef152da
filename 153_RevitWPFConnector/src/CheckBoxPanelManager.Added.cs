using System.Linq;
using System.Windows.Controls;

// The other half of CheckBoxPanelManager: the Tab key, which the selector's keyboard hook hands to it.
internal sealed partial class CheckBoxPanelManager
{
    /// <summary>
    /// Focuses the next box of the row of overlapping boxes under the cursor (after the last, the first), which brings
    /// it on top (CheckBox_GotFocus); nothing happens when no box is under the cursor.
    /// </summary>
    public void HandleTab()
    {
        var checkBoxUnderCursor = GetCheckBoxUnderCursor();
        if (checkBoxUnderCursor is null)
            return;
        var row = _rowsOfCheckBoxes?.FirstOrDefault(r => r.Contains(checkBoxUnderCursor));
        if (row is null || row.Count < 2)
            return;
        var next = GetNextInRow(row, _currentRow == row ? row.FirstOrDefault(c => c.IsFocused) ?? checkBoxUnderCursor : checkBoxUnderCursor);
        next.Focus();
    }

    /// <summary>
    /// The box after the given one in its row, the first after the last.
    /// </summary>
    private static CheckBox GetNextInRow(System.Collections.Generic.List<CheckBox> row, CheckBox current)
    {
        var index = row.IndexOf(current);
        return row[(index + 1) % row.Count];
    }
}
