using Autodesk.Revit.UI;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: 080 holds another global AnalysisCommandHandler

/// <summary>
/// The window's Create and Cancel: Create (which sets UseSelectedRegion) hands on to the processing of the
/// region, Cancel to the closing of the session.
/// </summary>
internal sealed class AnalysisCommandHandler : IExternalEventHandler
{
    public static ExternalEvent AnalysisEvent;

    public void Execute(UIApplication uiapp)
    {
        if (!DocumentValidator.IsUiDocumentValid(uiapp))
        {
            return;
        }

        if (SessionState.UseSelectedRegion)
        {
            RevitSession.SetExternalRequest(PointCloudProcessHandler.ProcessEvent.Raise());
        }
        else
        {
            RevitSession.SetExternalRequest(CloseAnalysisHandler.CloseEvent.Raise());
        }
    }

    public string GetName()
    {
        return "Point cloud analysis";
    }
}
