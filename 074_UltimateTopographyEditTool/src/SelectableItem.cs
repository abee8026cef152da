/*
 * View-model row for one CAD layer item. It copies the element's name, id and the user's checked
 * flag, raises PropertyChanged for Name and IsChecked, and calls the registered callbacks when the
 * checked state actually changes.
 */
#region

using Autodesk.Revit.DB;
using System;
using System.ComponentModel;
using System.Threading;
using UltimateTopographyEditTool;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

internal sealed class SelectableItem : INotifyPropertyChanged
{
    private ElementId _elementId;
    private string _name;
    private bool _isChecked;
    private Action _refresh;

    public SelectableItem(CadLayerItem tte)
    {
        Name = tte.GetElement().Name;
        // Set before any callback can be registered, so building an item calls no callback.
        IsChecked = tte.IsUserChecked();
        _elementId = tte.GetElement().Id;
    }

    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            OnPropertyChanged(PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => Name));
        }
    }

    /// <summary>
    /// Adds the callback without a lock. The combined delegate is stored only if the field still
    /// holds the value just read; otherwise the loop retries with the newer value, so concurrent
    /// adds and removes are not lost.
    /// </summary>
    public void AddCheckedChanged(Action action)
    {
        var current = _refresh;
        Action observed;
        do
        {
            observed = current;
            var combined = (Action) Delegate.Combine(observed, action);
            current = Interlocked.CompareExchange(ref _refresh, combined, observed);
        } while (current != observed);
    }

    public void RemoveCheckedChanged(Action action)
    {
        var current = _refresh;
        Action observed;
        do
        {
            observed = current;
            var reduced = (Action) Delegate.Remove(observed, action);
            current = Interlocked.CompareExchange(ref _refresh, reduced, observed);
        } while (current != observed);
    }

    public bool IsChecked
    {
        get { return _isChecked; }
        set
        {
            var oldValue = IsChecked;
            _isChecked = value;
            // Callbacks run only on a real change, while PropertyChanged is raised on every
            // assignment, equal values included.
            if (oldValue != value) _refresh?.Invoke();

            OnPropertyChanged(
                PropertyChangeNames.PropertyNameService.PropertyNameWithoutReflection(() => IsChecked));
        }
    }

    public ElementId ElementId => _elementId;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        var changed = PropertyChanged;
        changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
