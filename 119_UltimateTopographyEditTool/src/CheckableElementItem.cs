/*
 * Wraps a graphics style group as a checkable list item for binding. The constructor copies its
 * name, marked state and style id. Each IsChecked set raises PropertyChanged, but the callback
 * chain registered through AddCheckedChangedHandler runs only when the value really changes.
 */
using System;
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CheckableElementItem : INotifyPropertyChanged
{
    private string _name;
    private bool _isChecked;
    private ElementId _elementId;
    private Action _onCheckedChanged;
    public event PropertyChangedEventHandler PropertyChanged;

    public CheckableElementItem(GraphicsStyleGroup element)
    {
        Name = element.Name;
        // Runs the IsChecked setter, but no callback can be registered yet inside the constructor,
        // so only PropertyChanged can fire here.
        IsChecked = element.IsMarked();
        _elementId = element.GetGraphicsStyleId();
    }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged();
        }
    }

    public void AddCheckedChangedHandler(Action action)
    {
        var changedAction = _onCheckedChanged;
        Action comparedAction;

        // Lock-free update: the new delegate is built from a snapshot and swapped in only if the
        // field still holds that snapshot, otherwise it retries.
        do
        {
            comparedAction = changedAction;
            var newValue = (Action)Delegate.Combine(comparedAction, action);


            changedAction = System.Threading.Interlocked.CompareExchange(ref _onCheckedChanged, newValue, comparedAction);
        } while (changedAction != comparedAction);
    }

    public void RemoveCheckedChangedHandler(Action action)
    {
        var changedAction = _onCheckedChanged;
        Action comparedAction;

        do
        {
            comparedAction = changedAction;
            var newValue = (Action)Delegate.Remove(comparedAction, action);


            changedAction = System.Threading.Interlocked.CompareExchange(ref _onCheckedChanged, newValue, comparedAction);
        } while (changedAction != comparedAction);
    }

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            var isChecked = IsChecked;
            _isChecked = value;

            // The old value is compared so that setting the same value again does not run the
            // callback.
            if (isChecked != value)
            {
                _onCheckedChanged?.Invoke();
            }

            OnPropertyChanged();
        }
    }

    public ElementId ElementId => _elementId;
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
