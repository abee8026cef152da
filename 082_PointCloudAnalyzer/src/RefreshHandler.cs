/*
 * An external-event handler that rebuilds the contour family instance from the currently selected
 * solid. It then reads the solid back from the new instance and re-registers the updaters, keeping
 * the main window disabled meanwhile. Each step has its own empty catch, so a failing step does
 * not stop the later ones, and the window is re-enabled even when the rebuild fails.
 */
using Autodesk.Revit.UI;

using Autodesk.Revit.DB;


namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal sealed class RefreshHandler : IExternalEventHandler
{
    public static ExternalEvent RefreshEvent;

    public RefreshHandler()
    {
    }

    public string GetName()
    {
        return ResourceStrings.GetString(1498862078);
    }

    public void Execute(UIApplication uiapp)
    {
        var initializeSymbolReverce = DocumentValidator.IsUiDocumentValid(uiapp);
        if (!initializeSymbolReverce)
        {
            return;
        }

        try
        {
            SessionState.MainWindow.IsEnabled = false;
        }
        catch
        {
        }

        try
        {
            ModelCleanup.PurgeModel(true);
        }
        catch
        {
        }

        try
        {
            // The order matters here: the instance is built from the old SelectedSolid, and only
            // then is SelectedSolid replaced by a copy taken from the new instance's geometry.
            SessionState.ContourInstance = SolidFamilyBuilder.CreateSolidFamilyInstance(RevitSession.Document, SessionState.SelectedSolid);
            SessionState.ContourSymbol = SessionState.ContourInstance.Symbol;
            SessionState.SelectedSolid = TopographyBuilder.FindInstanceSolid();
            UpdaterRegistration2.RegisterUpdaters(RevitSession.Document, false);
        }
        catch
        {
        }

        try
        {
            SessionState.MainWindow.IsEnabled = true;
        }
        catch
        {
        }
    }
}
