/*
 * Tracks whether a synchronization with central is in progress: a handler on the controlled
 * application's events raises the flag when synchronizing starts, and another clears it when
 * synchronizing finishes. Register resets the flag to false and attaches both handlers; UnRegister
 * detaches them.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.SynchronisationManagerNS;
public class SynchronisationManager : ISynchronisationManager
{

    public SynchronisationManager()
    {
    }

    public void Register(UIControlledApplication uiControlledApplication)
    {
        uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += StartSynch;
        uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += FinishSynch;
        IsSynchronising = false;
    }

    private void FinishSynch(object? sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        IsSynchronising = false;
    }

    private void StartSynch(object? sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        IsSynchronising = true;
    }

    public bool IsSynchronising { get; private set; }

    public void UnRegister(UIControlledApplication uiControlledApplication)
    {
        uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral -= StartSynch;
        uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral -= FinishSynch;
    }
}
