/*
 * A bindable list entry for a Revit category or element that holds its name, id, count and a
 * checked flag. Setting IsChecked first runs every listener added through AddChangedListener and
 * then raises PropertyChanged. SetChecked raises only PropertyChanged.
 */
using System;
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

sealed class FilterItem : INotifyPropertyChanged
{
    private Action _action;
    private string _name;
     public bool Checked;
    private readonly ElementId _id;
    private readonly int _count;

    public FilterItem(Category category, int count)
    {
        Name = category.Name;
        _id = category.Id;
        // No listener can be attached yet, so this only raises PropertyChanged.
        IsChecked = true;
        _count = count;
    }

    public FilterItem(Element element, int count)
    {
        Name = element.Name;
        _id = element.Id;
        IsChecked = true;
        _count = count;
    }
    public void AddChangedListener(Action action)
    {
        _action += action;
    }
    public void RemoveChangedListener(Action action)
    {
        _action -= action;
    }

    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            OnPropertyChanged("Name");
        }
    }
    public bool IsChecked
    {
        get { return Checked; }
        set
        {
            Checked = value;
            // Listeners run before PropertyChanged, so they see the new value.
            _action?.Invoke();
            OnPropertyChanged("IsChecked");
        }
    }
    public ElementId Id { get => _id; }
    public int Count { get => _count; }
    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Changes the flag and refreshes bindings without running the change listeners.
    /// </summary>
    public void SetChecked(bool isChecked)
    {
        Checked = isChecked;
        OnPropertyChanged("IsChecked");
    }
}
