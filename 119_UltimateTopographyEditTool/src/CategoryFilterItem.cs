/*
 * Wraps one point-set category and its edit commands as a checkable filter entry, and notifies
 * bound views when its name or checked state changes. Flipping IsChecked first runs the callbacks
 * registered through AddCheckedChangedHandler and then raises PropertyChanged, so listeners that
 * mark state dirty act before the view refreshes. Both the event and the callback list are updated
 * with lock-free swaps, so handlers can be attached or detached from any thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CategoryFilterItem : INotifyPropertyChanged
{
    #region Fields

    private PropertyChangedEventHandler _propertyChanged;

    private readonly IList<IEditCommand> _elements;
    private Action _markDirtyCallback;
    private string _name;
    private bool _isChecked;
    private readonly int _elementCount;
    private readonly PointSetKind _category;

    #endregion

    #region Methods

    /// <summary>
    /// The element count is captured once here, so Count keeps the size from construction even if
    /// the list changes later, and a null list throws at elements.Count. Setting IsChecked to true
    /// runs before any checked-changed handler can be attached, so no callback fires during
    /// construction.
    /// </summary>
    public CategoryFilterItem(PointSetKind a, IList<IEditCommand> elements)
    {
        _category = a;
        Name = SelectionManager.GetCategoryName(a);
        _elementCount = elements.Count;
        IsChecked = true;
        _elements = elements;
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            var oldHandler = _propertyChanged;
            PropertyChangedEventHandler assumed;
            // Retries until the swap succeeds against the delegate it read: if another thread
            // replaced the field in between, CompareExchange returns that newer value, and the
            // combine is redone on it.
            do
            {
                assumed = oldHandler;
                var newHandler = (PropertyChangedEventHandler) Delegate.Combine(assumed, value);
                oldHandler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
            } while (!ReferenceEquals(oldHandler, assumed));
        }
        remove
        {
            var oldHandler = _propertyChanged;
            PropertyChangedEventHandler assumed;
            do
            {
                assumed = oldHandler;
                var newHandler = (PropertyChangedEventHandler) Delegate.Remove(assumed, value);
                oldHandler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
            } while (!ReferenceEquals(oldHandler, assumed));
        }
    }

    protected void OnPropertyChanged(string propertyName)
    {
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public IList<IEditCommand> Elements => _elements;

    public void AddCheckedChangedHandler(Action a)
    {
        Action oldHandler = _markDirtyCallback;
        Action assumed;
        do
        {
            assumed = oldHandler;
            Action newHandler = (Action)Delegate.Combine(assumed, a);
            oldHandler = Interlocked.CompareExchange(ref _markDirtyCallback, newHandler, assumed);
        } while (!ReferenceEquals(oldHandler, assumed));
    }

    public void RemoveCheckedChangedHandler(Action a)
    {
        Action oldHandler = _markDirtyCallback;
        Action assumed;
        do
        {
            assumed = oldHandler;
            Action newHandler = (Action)Delegate.Remove(assumed, a);
            oldHandler = Interlocked.CompareExchange(ref _markDirtyCallback, newHandler, assumed);
        } while (!ReferenceEquals(oldHandler, assumed));
    }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    public bool IsChecked
    {
        get => _isChecked;
        // The callbacks and the notification run on every assignment, even when the value is
        // unchanged.
        set
        {
            _isChecked = value;
            _markDirtyCallback?.Invoke();
            OnPropertyChanged(nameof(IsChecked));
        }
    }

    public int Count => _elementCount;
    public PointSetKind Category => _category;

    #endregion
}
