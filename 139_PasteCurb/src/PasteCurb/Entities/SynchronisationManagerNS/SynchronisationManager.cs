/*
 * Tracks whether a document is synchronising with central by flipping one flag on Revit's sync
 * events.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace PasteCurb.Entities.SynchronisationManagerNS;

public class SynchronisationManager :
    ISynchronisationManager
{
    private bool _isSynchronisationActive;

    public bool IsSynchronisationActive => _isSynchronisationActive;

    public SynchronisationManager()
    {
        SetIsSynchronisationActive(false);
    }


    /// <summary>
    /// The two handlers share a name, and each event binds to the overload whose argument type
    /// matches. Synchronizing sets the flag to true and Synchronized sets it back to false. Each
    /// call adds the handlers again.
    /// </summary>
    public void Register(UIControlledApplication uiControlledApplication)
    {
        uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += SetIsSynchronisationActive;
        uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += SetIsSynchronisationActive;
    }

    private void SetIsSynchronisationActive(object sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        SetIsSynchronisationActive(false);
    }

    private void SetIsSynchronisationActive(object? sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        SetIsSynchronisationActive(true);
    }

    private void SetIsSynchronisationActive(bool value)
    {
        _isSynchronisationActive = value;
    }
}
