using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using PointCloudAnalyzer.PointCloudToTopography.UI;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The state of the running point cloud session: the cloud, the region analysed (the whole cloud until
/// the user specifies one), the region's family, the window and its choices.
/// </summary>
internal static class SessionState
{
    public static FamilyInstance ContourInstance;

    public static FamilySymbol ContourSymbol;

    public static EditMode CurrentEditMode = EditMode.Simple;

    public static bool IsDrawingEnabled;

    public static bool IsEditing;

    /// <summary>
    /// The window's output option (topoOptionCheckBox): the points are sampled by the cloud's density.
    /// </summary>
    public static bool IsReady;

    public static PrimaryWindow MainWindow;

    /// <summary>
    /// The name of the region's family file (Families\version\name.rfa beside the add-in).
    /// </summary>
    public static string PrimaryCaption = "PointCloudRegion";

    /// <summary>
    /// The prefix of the families and types the tool creates; ModelCleanup removes what bears it.
    /// </summary>
    public static string SecondaryCaption = "PointCloudRegion";

    public static PointCloudInstance SelectedPointCloud;

    public static Solid SelectedSolid;

    public static ElementType TargetElementType;

    public static Level TargetLevel;

    /// <summary>
    /// Set by the window's Create: the analysis runs on the region; cleared by Cancel.
    /// </summary>
    public static bool UseSelectedRegion;

    public static void SetPendingRequest(ExternalEventRequest request)
    {
        RevitSession.SetExternalRequest(request);
    }

    /// <summary>
    /// Starts a session on the cloud: the host objects of its document, the whole cloud as the region,
    /// and the external events of the tool's handlers, which are created here, in the command's API
    /// context.
    /// </summary>
    public static void StartSession(PointCloudInstance pointCloud)
    {
        SelectedPointCloud = pointCloud;
        RevitSession.Start(pointCloud.Document);

        SelectedSolid = GeometryExtensions.BoxSolid(pointCloud.get_BoundingBox(null), 0.1);
        ContourInstance = null;
        ContourSymbol = null;
        MainWindow = null;
        IsEditing = false;
        IsReady = false;
        UseSelectedRegion = false;

        UIControlHandler.Instance = ExternalEvent.Create(new UIControlHandler());
        AnalysisCommandHandler.AnalysisEvent = ExternalEvent.Create(new AnalysisCommandHandler());
        PointCloudProcessHandler.ProcessEvent = ExternalEvent.Create(new PointCloudProcessHandler());
        CloseAnalysisHandler.CloseEvent = ExternalEvent.Create(new CloseAnalysisHandler());
        RefreshHandler.RefreshEvent = ExternalEvent.Create(new RefreshHandler());
        RefreshHandler2.RefreshEvent = ExternalEvent.Create(new RefreshHandler2());
        ExternalEventRunner.PendingEvent = ExternalEvent.Create(new ExternalEventRunner());
    }
}
