/*
 * Links a block name to a Revit family by name and numeric id, as plain settable data that raises
 * no change notifications on its own.
 */
using System.ComponentModel;
using DWGRCS.Annotations;

namespace DWGRCS.MVVM.VM;

public class BlockToRevitType : INotifyPropertyChanged
{
    public BlockToRevitType(string blcokName, string revitFamilyName, long familyId)
    {
        BlockName = blcokName;
        RevitFamilyName = revitFamilyName;
        FamilyId = familyId;
    }

    public string BlockName { get; set; }
    public string RevitFamilyName { get; set; }
    /// <summary>
    /// Nullable even though the constructor always sets it from a non-null long; it becomes null
    /// only if a caller assigns null later.
    /// </summary>
    public long? FamilyId { get; set; }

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
