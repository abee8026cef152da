using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ImportListViewModel
{
    private readonly IToolCommandHandler _commandHandler;
    private readonly IToolContext _toolContext;

    public RelayCommand StartImportListCommand
    {
        get { return new RelayCommand(StartImportList, null); }
    }

    /// <summary>
    /// The command id has to be stored first, because the handler runs without context and reads it
    /// from the shared state.
    /// </summary>
    private void StartImportList(object parameter)
    {
        _toolContext.ApplyState(CommandId.ImportList);
        _commandHandler.RunWithoutContext();
    }
}
