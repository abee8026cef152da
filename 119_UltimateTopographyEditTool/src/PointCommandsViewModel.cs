/*
 * Exposes two bindable commands that put the active UI document into the add-3D-points or
 * undo-add-3D-points state and then refresh the UI. The command parameter is ignored.
 */
using System.ComponentModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointCommandsViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void RaisePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public RelayCommand UndoPointsCommand
    {
        // A new command instance is created on each read.
        get { return new RelayCommand(ExecuteUndoPointsCommand); }
    }

    public RelayCommand InsertPointsCommand
    {
        get { return new RelayCommand(ExecuteInsertPointsCommand); }
    }

    void ExecuteInsertPointsCommand(object p)
    {
        // The state is applied first so that the UI refresh runs against the new command.
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.CreateAdd3DPointsCommand);
        ServiceContainer.GetUiUpdater().Update();
    }

    void ExecuteUndoPointsCommand(object p)
    {
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.CreateUndoAdd3DPointsCommand);
        ServiceContainer.GetUiUpdater().Update();
    }
}
