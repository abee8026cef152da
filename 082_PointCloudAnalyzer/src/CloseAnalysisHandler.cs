using Autodesk.Revit.UI;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Ends the session: the tool's updaters and document hook come off, its region leaves the model, and
/// its window closes.
/// </summary>
internal sealed class CloseAnalysisHandler : IExternalEventHandler
{
    public static ExternalEvent CloseEvent;

    public void Execute(UIApplication uiapp)
    {
        if (!DocumentValidator.IsUiDocumentValid(uiapp))
        {
            return;
        }

        DocumentChangeHandler.UnsubscribeFromApp();
        ModelCleanup.PurgeModel(true);

        SessionState.MainWindow?.Close();
        SessionState.MainWindow = null;
        SessionState.UseSelectedRegion = false;
        SessionState.IsEditing = false;
    }

    public string GetName()
    {
        return "Point cloud session closing";
    }
}
