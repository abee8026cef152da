using Autodesk.Revit.UI;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Puts the analysis back on the whole cloud: the region's family leaves the model and the window offers
/// to specify a region again. Raised by the window's Reset, by a region pick that gave no region, and by a
/// change of the cloud (DocumentUpdater).
/// </summary>
internal sealed class RefreshHandler2 : IExternalEventHandler
{
    public static ExternalEvent RefreshEvent;

    public void Execute(UIApplication uiapp)
    {
        if (!DocumentValidator.IsUiDocumentValid(uiapp))
        {
            return;
        }

        // Without its cloud the session ends, as after a region pick.
        if (SessionState.SelectedPointCloud?.IsValidObject != true)
        {
            RevitSession.SetExternalRequest(CloseAnalysisHandler.CloseEvent.Raise());
            return;
        }

        ModelCleanup.PurgeModel(true);

        SessionState.ContourInstance = null;
        SessionState.ContourSymbol = null;
        SessionState.SelectedSolid = GeometryExtensions.BoxSolid(SessionState.SelectedPointCloud.get_BoundingBox(null), 0.1);

        SessionState.MainWindow?.ChangeVisibilitySpecifyRegionButtons(true);
    }

    public string GetName()
    {
        return "Point cloud region reset";
    }
}
