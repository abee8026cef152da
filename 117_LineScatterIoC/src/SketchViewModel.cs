/*
 * View model exposing one command, EditSketchCommand, which hands the scatter tool over to sketch
 * editing through an external event.
 */
using System.ComponentModel;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class SketchViewModel : INotifyPropertyChanged
{
    private readonly Document _doc;
    private readonly ScatterViewModel _model;

    public SketchViewModel(Document doc, ScatterViewModel model)
    {
        _doc = doc;
        _model = model;
        EditSketchCommand = new RelayCommand(EditSketch, null);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private RelayCommand _editSketchCommand;

    public RelayCommand EditSketchCommand
    {
        get { return _editSketchCommand; }
        set { _editSketchCommand = value; }
    }

    /// <summary>
    /// The model flag and the Edit state are set before the external event is raised, so its
    /// handler can read them; the raise result is stored as AppState's pending request, and then an
    /// Escape key is sent.
    /// </summary>
    public void EditSketch(object obj)
    {
        _model.pendingFlagTwo = true;
        WindowEventHandler.State = CommandResult.Edit;
        AppState.SetPendingRequest(WindowEventHandler.RevitEvent.Raise());
        WindowNative.SendEscapeKey(true);
    }
}
