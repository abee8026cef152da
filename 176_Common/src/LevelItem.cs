/*
 * Wraps a level for display in a WPF list. A valid level supplies its name, while a null or
 * invalid one becomes a translated placeholder flagged IsEmpty but still enabled and selectable.
 * Only the level constructor builds the TextBlock Content; the parameterless one leaves it null
 * with every flag false.
 */
using Autodesk.Revit.DB;
using System.Windows.Controls;

sealed class LevelItem
{
    public object Content { get; set; }

    public string Name { get; set; } = string.Empty;

    public Level Level { get; set; } = null;

    public bool IsEnabled { get; set; } = false;

    public bool IsSelectable { get; set; } = false;

    public bool IsEmpty { get; set; } = false;

    public LevelItem()
    {
        IsEnabled = false;
        IsSelectable = false;
        IsEmpty = false;
    }

    public LevelItem(Level level)
    {
        if (level?.IsValidObject == true)
        {
            Name = level.Name;
            Level = level;
            IsEnabled = true;
            IsSelectable = true;
            IsEmpty = false;
        }
        else
        {
            Name = LocalizationStrings.Translate("<No level>");
            Level = null;
            IsEnabled = true;
            IsSelectable = true;
            IsEmpty = true;
        }

        Content = new TextBlock { Text = Name };
    }
}
