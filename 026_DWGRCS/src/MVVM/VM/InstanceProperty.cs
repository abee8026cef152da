/*
 * Describes one named property row with mark and measurable flags, plus row-enabled and selectable
 * flags that notify listeners when set. A non-null name starts both of those flags true, while a
 * null name leaves every member at its default.
 */
using System.ComponentModel;
using DWGRCS.Annotations;

namespace DWGRCS.MVVM.VM;

public class InstanceProperty : INotifyPropertyChanged
{
    public InstanceProperty(string name, bool ismark = false, bool ismeasurable = false)
    {
        // With a null name nothing is assigned, so both flags stay false and the ismark and
        // ismeasurable arguments are ignored.
        if (name != null)
        {
            Name = name;
            IsMark = ismark;
            IsMeasurable = ismeasurable;
            IsRowEnabled = true;
            IsSelectable = true;
        }
    }

    public string Name { get; set; }
    public bool IsMark { get; set; }
    public bool IsMeasurable { get; set; }
    private bool _isRowEnabled;
    public bool IsRowEnabled
    {
        get
        {
            return _isRowEnabled;
        }
        set
        {
            // Notifies on every set, even when the value is unchanged; the property name sent
            // comes from A_0.R().
            _isRowEnabled = value;
            OnPropertyChanged(A_0.R());
        }
    }
    private bool _isSelectable;
    public bool IsSelectable
    {
        get
        {
            return _isSelectable;
        }
        set
        {
            _isSelectable = value;
            OnPropertyChanged(A_0.S());
        }
    }
    /// <summary>
    /// Событие вызываемое при изменении свойств
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Вызов события для списка свойств объекта
    /// </summary>
    /// <param name="propertyName">Название свойств</param>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged(
        [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
