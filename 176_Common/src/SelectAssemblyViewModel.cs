/*
 * Keeps the document and settings view model and exposes a command that runs SelectAssembly.
 */
using System.ComponentModel;
using Autodesk.Revit.DB;
using DisperseElementsNew.MVVM;

internal sealed partial class SelectAssemblyViewModel : INotifyPropertyChanged
{
    private Document _doc;
    private ProfileSettingsViewModel _mainVm;

    /// <summary>
    /// A public field rather than a property, so changing it raises no PropertyChanged and data
    /// binding cannot target it.
    /// </summary>
    public bool IsAssemblyMode = false;

    public SelectAssemblyViewModel(Document doc, ProfileSettingsViewModel mainVm)
    {
        _doc = doc;
        _mainVm = mainVm;
        SelectAssemblyCommand = new RelayCommand(SelectAssembly, null);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public RelayCommand SelectAssemblyCommand { get; set; }
}
