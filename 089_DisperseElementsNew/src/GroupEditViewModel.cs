/*
 * Backs the group-edit step of the scatter UI: two flags that notify the view when set, and a Next
 * command. Clicking Next marks the edit as requested and switches the shared scatter mode to group
 * editing. It then raises the scatter external event and sends an Escape key press.
 */
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM;
using System.ComponentModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class GroupEditViewModel : INotifyPropertyChanged
{
    Autodesk.Revit.DB.Document _doc;
    ScatterViewModel _scatterViewModel;

    public bool isEditGroupRequested = false;

    bool _isAllowVerticalFaces = false;
    bool _isNextButtonEnabled = false;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsAllowVerticalFaces
    {
        get => _isAllowVerticalFaces;
        set
        {
            _isAllowVerticalFaces = value;
            RaisePropertyChanged(nameof(IsAllowVerticalFaces));
        }
    }

    public bool IsNextButtonEnabled
    {
        get => _isNextButtonEnabled;
        set
        {
            _isNextButtonEnabled = value;
            RaisePropertyChanged(nameof(IsNextButtonEnabled));
        }
    }

    public RelayCommand NextCommand { get; set; }

    public GroupEditViewModel( Autodesk.Revit.DB.Document _document, ScatterViewModel _scatterViewModel)
    {
        this._doc = _document;
        this._scatterViewModel = _scatterViewModel;
        this.NextCommand = new RelayCommand(o => OnNextClicked(o), null);
    }


    public void OnNextClicked(object obj)
    {
        isEditGroupRequested = true;
        // The mode is set before the event is raised, so it is already in place when the queued
        // request runs.
        ScatterEventHandler.CurrentMode = UIAreaScatterModes.EditGroupMode;
        // Raise queues the request with Revit instead of running the handler now; the status it
        // returns is kept in ScatterState.
        ScatterState.SetExternalEventRequest(ScatterEventHandler.ScatterEvent.Raise());
        WindowInterop.SendEscapeKey(true);
    }


    protected void RaisePropertyChanged(string PropertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
    }
}
