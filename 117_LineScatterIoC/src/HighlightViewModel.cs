/*
 * Backs a highlight toggle and a create-new command for the scatter window, working through the
 * ScatterViewModel passed in. Turning highlighting on rebuilds the related elements' highlights
 * and turning it off deletes them, but on only holds while that view model reports elements.
 */
using System.ComponentModel;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class HighlightViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler?
        PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(

            this,

            new PropertyChangedEventArgs(
                propertyName
            )
        );
    }

    private ScatterViewModel ViewModel;

    public HighlightViewModel(

        ScatterViewModel x
    )
    {
        CreateNewCommand = new RelayCommand(

            OnCreateNewExecuted,

            null

        );


        ViewModel = x;
    }

    private bool Highlight = false;

    public bool IsHighlight
    {
        get
        {
            return Highlight;
        }

        set
        {
            // Without a view model, or with hasElements false, the main window is disabled while
            // the warning dialog is open and re-enabled afterwards, and the requested value is
            // replaced with false.
            if (!(this.ViewModel?.hasElements
                  ?? false)
               )
            {
                WindowEventHandler.MainWindow?
                        .Disable();

                TaskDialog.Show(


                    Localizer.Translate("Attention!"),

                    Localizer.Translate("Overlapping point regions require serious consideration!Extreme "
                    + "precautions must be taken,Otherwise, it may cause the direct "
                    + "deletion of family points that do not require deletion,Disturbing "
                    + "your model, causing failure in updating relevant components,Or "
                    + "cause some uneditable or even unusable situation in your model.Please "
                    + "be extremely careful about this delicate situation!")
                );

                WindowEventHandler.MainWindow?
                        .Enable();

                value = false;
            }

            // Highlights are rebuilt or deleted on every assignment, even when the value did not
            // change, and the change is always announced.
            Highlight = value;

            if (Highlight)
            {
                this.ViewModel?.relatedElements?
                    .RebuildHighlights();
            }
            else
            {
                this.ViewModel?.relatedElements?
                    .DeleteHighlights();
            }

            this.OnPropertyChanged(

                nameof(
                    IsHighlight
                )
            );
        }
    }

    RelayCommand _CreateNewCommand;

    public RelayCommand CreateNewCommand
    {
        get
        {
            return this._CreateNewCommand;
        }

        set
        {
            this._CreateNewCommand = value;
        }
    }


    public void OnCreateNewExecuted(

        object x
    )
    {
        // The state is set before the Revit external event is raised, so the handler sees
        // CreateNew. The request returned by Raise is stored as pending, and then an Escape key is
        // sent.
        WindowEventHandler.State = CommandResult.CreateNew;

        AppState.SetPendingRequest(
            WindowEventHandler.RevitEvent.Raise()
        );

        WindowNative.SendEscapeKey(true);
    }
}
