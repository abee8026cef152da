/*
 * Exposes undo and insert-points buttons. Each handler stores a CommandId in the shared command
 * request and then raises the shared external event, and the view model itself keeps no state.
 */
using System.ComponentModel;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class UndoInsertViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Each access creates a new RelayCommand. The command id is stored before the event is raised,
    /// so the event's handler sees it.
    /// </summary>
    public RelayCommand UndoPointsCommand => new RelayCommand(UndoPoints);
    public RelayCommand InsertPointsCommand => new RelayCommand(InsertPoints);

    private void InsertPoints(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.InsertPoints);

        ServiceLocator.GetExternalEvent().Raise();
    }

    private void UndoPoints(object? sender)
    {

        ServiceLocator.GetCommandRequest().SetCommand(CommandId.Undo);
        ServiceLocator.GetExternalEvent().Raise();
    }

}
