using System.Linq;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.Analysis;
using PointCloudAnalyzer.PointCloudToTopography.UI;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds the topography of the region: samples the cloud's points in it and creates the terrain from
/// them, as the window set it up; then the session closes.
/// </summary>
internal sealed class PointCloudProcessHandler : IExternalEventHandler
{
    public static ExternalEvent ProcessEvent;

    public void Execute(UIApplication uiapp)
    {
        if (!DocumentValidator.IsUiDocumentValid(uiapp))
        {
            return;
        }

        // Rolled-back transactions of the terrain's own strips do not start the processing again.
        DocumentChangeHandler.UnsubscribeFromApp();

        // The region's family leaves the model before the terrain is built; its solid is kept.
        ModelCleanup.PurgeModel(true);

        // The window's maximum is the number of points in each piece of terrain; its reduce mode picks the
        // mesh reduction (0: per piece, 1: in total); its output option samples by the cloud's density.
        var maximum = SessionState.MainWindow.MaximumNumberOfPointsInTopo;
        var analysis = new PointCloudAnalysis(SessionState.SelectedPointCloud);
        var points = TopographyBuilder.ComputeSamplePoints(analysis, SessionState.IsReady, PrimaryWindow.ReduceMode, maximum);

        // LastSucceeded holds the builder's cancelled state: a cancelled run builds nothing and says nothing.
        if (!TopographyBuilder.LastSucceeded)
        {
            if (points.Count < 3)
            {
                TaskDialog.Show(Localizer.Translate("titleInformation"), Localizer.Translate("msgTheSelectedAreaDoesNotContainAnyPointCloudPoints"));
            }
            else if (!TopographyBuilder.CreateTopographySurfaces(RevitSession.Document, points, maximum, maximum).Any())
            {
                TaskDialog.Show(Localizer.Translate("titleInformation"), Localizer.Translate("msgFailedToCreateTopographyElementsFromReceivedPoints"));
            }
        }

        RevitSession.SetExternalRequest(CloseAnalysisHandler.CloseEvent.Raise());
    }

    public string GetName()
    {
        return "Point cloud processing";
    }
}
