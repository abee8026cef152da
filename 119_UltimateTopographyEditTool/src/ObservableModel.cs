/*
 * Backs a view with a single command. Running it puts the active UI document into the
 * insert-points command and the point-picking status, then asks the command handler to run.
 */
using System.ComponentModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ObservableModel : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	protected void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
	public RelayCommand InsertPointsCommand
	{
		get
		{
			// Each read of the property builds a new RelayCommand, with null as the second
			// argument.
			return new RelayCommand(InsertPoints, null);
		}
	}
	private void InsertPoints(object parameter)
	{
		// The command id is applied before the tool status, and both are applied before the
		// handler runs.
		ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.InsertPoints);
		ServiceContainer.GetActiveUIDocument().ApplyState(ToolStatus.PickingPoints);
		ServiceContainer.GetCommandHandler().RunWithoutContext();
	}
}
