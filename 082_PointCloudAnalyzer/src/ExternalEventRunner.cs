using Autodesk.Revit.UI;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal sealed class ExternalEventRunner : IExternalEventHandler
{
    public static ExternalEvent PendingEvent;
    public ExternalEventRunner()
    {
    }

    public string GetName()
    {
        return "EldenoCreateHookup";
    }

    /// <summary>
    /// Runs on Revit's API thread when PendingEvent is raised, which is where model changes are
    /// permitted.
    /// </summary>
    public void Execute(UIApplication uiapp)
    {
        var hasAccess = DocumentValidator.IsUiDocumentValid(uiapp);
        // Returns quietly with no valid document, so a raised event does nothing.
        if (!hasAccess) return;

        SolidPlacementTool.RunPlacement();
    }
}
