/*
 * A Revit external event handler whose only job, when the event runs, is to raise the restore
 * manager's MidEvent.
 */
using Autodesk.Revit.UI;

internal sealed class MidEventHandler : IExternalEventHandler
{
    public MidEventHandler()
    {

    }

    public void Execute(UIApplication uiapp)
    {
        SnapSketchPlan.Entities.RestoreManagerNS.MidEvent.Raise();
    }

    public string GetName()
    {
        return "Save and restore Project variable";
    }
}
