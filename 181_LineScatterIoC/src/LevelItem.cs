/*
 * Wraps a Revit Level, or the lack of one, as a list entry with a name, a TextBlock as content and
 * flags for enabled, selectable and null-item state. The parameterless constructor makes a
 * disabled entry with no content, while the Level constructor always makes an active one.
 */
using System.Diagnostics;
using System.Windows.Controls;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class LevelItem
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name = string.Empty;
    public LevelItem()
    {
        IsEnabled = false;
        IsSelectable = false;
        SetIsNullItem(false);
    }
    public LevelItem(Level f)
    {
        // A null reference and a level whose IsValidObject is false both take the else branch.
        if (f?.IsValidObject ?? false)
        {
            Name = f.Name;
            SetLevel(f);
            IsEnabled = true;
            IsSelectable = true;
            SetIsNullItem(false);
        }
        else
        {
            // The entry for no level stays enabled and selectable, is flagged as the null item and
            // takes its name from the resource strings.
            Name = ResourceStrings.GetString("$Null");
            SetLevel(default(Level));
            IsEnabled = true;
            IsSelectable = true;
            SetIsNullItem(true);
        }
        // Text copies Name once, so setting Name later does not change the displayed TextBlock.
        SetContent(new TextBlock() { Text = Name });
    }
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object content;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Level level = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isEnabled = false;
    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            isEnabled = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isSelectable = false;
    public bool IsSelectable
    {
        get
        {
            return isSelectable;
        }
        set
        {
            isSelectable = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isNullItem = false;
}
