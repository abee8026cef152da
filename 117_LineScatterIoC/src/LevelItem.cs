/*
 * Display item that wraps a Level for a selection list, holding its name, enabled and selectable
 * flags, a placeholder flag and the WPF content to show. A null or invalid level produces a
 * placeholder item labelled with an empty-name resource text.
 */
using Autodesk.Revit.DB;
using System.Windows.Controls;
using Properties = FindMyHost.Properties;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names


internal sealed class LevelItem
{
    private object iconWithTitle = null;
    private string _guid = string.Empty;
    private Level _element = null;
    private bool _isEnabled = false;
    private bool _isSelectable = false;
    private bool _add;

    /// <summary>
    /// The default item is disabled, not selectable, not a placeholder, and has no content until
    /// SetContent or BuildHeaderPanel is called.
    /// </summary>
    public LevelItem()
    {
        IsEnabled = false;
        IsSelectable = false;
        SetPlaceholder(false);
    }

    /// <summary>
    /// An invalid or null level still gives an enabled and selectable item, marked as a placeholder
    /// with no level attached. Content is a TextBlock with the name in both cases.
    /// </summary>
    public LevelItem(Level _lvl)
    {
        switch (_lvl?.IsValidObject == true)
        {
            case true:
                Name = _lvl.Name;
                SetLevel(_lvl);
                IsEnabled = true;
                IsSelectable = true;
                SetPlaceholder(false);
                break;
            default:
                Name = FindMyHost.Properties.OtherResources.FindMyHostEntityNameEmpty;
                SetLevel(null);
                IsEnabled = true;
                IsSelectable = true;
                SetPlaceholder(true);
                break;
        }
        SetContent(new TextBlock() { Text = Name });
    }

    public string Name
    {
        // The name is kept in the _guid field.
        get => _guid;
        set => _guid = value;
    }
    public Level GetLevel()
    {
        return _element;
    }
    public void SetLevel(Level _level)
    {
        _element = _level;
    }
    public bool IsEnabled
    {
        get => _isEnabled;
        set => _isEnabled = value;
    }
    public bool IsSelectable
    {
        get => _isSelectable;
        set => _isSelectable = value;
    }
    public bool IsPlaceholder()
    {
        return _add;
    }
    public void SetPlaceholder(bool _value)
    {
        _add = _value;
    }
    public object GetContent()
    {
        return iconWithTitle;
    }
    public void SetContent(object _value)
    {
        iconWithTitle = _value;
    }
    /// <summary>
    /// Replaces the content with the name above a separator with 2-unit top and bottom margins. It
    /// reads Name at call time, so set Name first.
    /// </summary>
    public void BuildHeaderPanel()
    {
        SetContent(new StackPanel()
        {
            Children =
              {
                new TextBlock() { Text = Name },
                new Separator() {Margin = new System.Windows.Thickness(0,2,0,2)},
              }
        });
    }
}
