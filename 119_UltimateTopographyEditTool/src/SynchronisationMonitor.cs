/*
 * Tracks whether a synchronize-with-central is in progress. Init subscribes to the application's
 * synchronizing and synchronized events; the first sets the flag and the second clears it. Until
 * Init runs, the flag stays false. One flag serves every open document, so it reflects the latest
 * such event from any of them.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SynchronisationMonitor : ISynchronisationManager
{
    private bool _isInSynchronisationMode;

    public SynchronisationMonitor()
    {
    }
    
    public void Init(UIControlledApplication application)
    {
        application.ControlledApplication.DocumentSynchronizingWithCentral += OnSynchronizingWithCentral;
        application.ControlledApplication.DocumentSynchronizedWithCentral += OnSynchronizedWithCentral;
    }
    
    private void OnSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        _isInSynchronisationMode = false;
    }

    private void OnSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        _isInSynchronisationMode = true;
    }

    public bool IsInSynchronisationMode()
    {
        return _isInSynchronisationMode;
    }
}
