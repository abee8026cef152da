/*
 * Backs the highlight toggle and the create-new command, working through the ScatterViewModel
 * given at construction. Turning highlight on refreshes the scattered elements' graphic overrides,
 * and turning it off deletes them. The command switches the shared handler's mode and raises its
 * external event.
 */
using System.ComponentModel;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM;

internal sealed class HighlightViewModel : INotifyPropertyChanged
{
    private ScatterViewModel viewModel;
    private RelayCommand createNewCommand;
    private bool isHighlight;

    public HighlightViewModel(ScatterViewModel scatterViewModel)
    {
        viewModel = scatterViewModel; CreateNewCommand = new RelayCommand(new System.Action<object>(OnCreateNew), null);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool IsHighlight
    {
        get
        {
            return isHighlight;
        }
        set
        {
            bool showWarning;
            bool? noScatterElements = viewModel?.hasNoScatterElements;
            // A null view model reads as false here, so the warning path runs unless the view
            // model reports hasNoScatterElements as true.
            showWarning = !noScatterElements.GetValueOrDefault();
            if (showWarning)
            {
                // The main window is disabled around the modal dialog and re-enabled after it, and
                // the requested value is forced to false.
                ScatterEventHandler.MainWindow?.Disable(); TaskDialog.Show(LocalizationHelper.Translate(ConstantPool.adp(469155473)), LocalizationHelper.Translate(ConstantPool.adp(469150313))); ScatterEventHandler.MainWindow?.Enable(); value = false;
            }
            isHighlight = value;
            bool highlighted = isHighlight;
            if (highlighted)
            {
                viewModel?.graphicOverrides?.RefreshScatteredElements();
            }
            else
            {
                viewModel?.graphicOverrides?.DeleteScatteredElements();
            }
            RaisePropertyChanged(ConstantPool.adp(469150269));
        }
    }

    public RelayCommand CreateNewCommand
    {
        get
        {
            return createNewCommand;
        }
        set
        {
            createNewCommand = value;
        }
    }

    public void OnCreateNew(object parameter)
    {
        // Sets the mode first, then raises the external event and stores the returned request
        // through ScatterState, which also brings Revit forward and disables the main window;
        // last, an Escape key is sent.
        ScatterEventHandler.CurrentMode = UIAreaScatterModes.CreateNewMode; ScatterState.SetExternalEventRequest(ScatterEventHandler.ScatterEvent.Raise()); WindowInterop.SendEscapeKey(true);
    }
}
