/*
 * Backs the assembly-pick button. Its command has no predicate, so it is always executable, and it
 * marks that an assembly was chosen before calling WindowNative.SendEscapeKey(true).
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class AssemblySelectionViewModel : INotifyPropertyChanged
{
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public event PropertyChangedEventHandler PropertyChanged;
    public bool isAssemblySelected = false;
    public AssemblySelectionViewModel(Document doc, ScatterViewModel scatterViewModel)
    {
        this.doc = doc;
        this.scatterViewModel = scatterViewModel;
        this.SelectAssemblyCommand = new RelayCommand(SelectAssembly, null);
    }

    private Document doc;
    private ScatterViewModel scatterViewModel;
    private RelayCommand selectAssemblyCommand;
    public RelayCommand SelectAssemblyCommand {
        get { return this.selectAssemblyCommand; }
        set { this.selectAssemblyCommand = value; }
    }
    public void SelectAssembly(object parameter)
    {
        // The flag is set before the key call, so it is already true when that call runs; nothing
        // here resets it.
        isAssemblySelected = true;
        WindowNative.SendEscapeKey(true);
    }
}
