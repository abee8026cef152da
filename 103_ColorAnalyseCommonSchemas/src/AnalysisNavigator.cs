using Autodesk.Revit.UI;

/// <summary>
/// Runs one analysis of a source, under its journal record id.
/// </summary>
internal abstract class AnalysisNavigator
{
    public abstract void RunAnalysis(UIApplication uiApplication, AnalysisSource jsonData, string analysisContoursUniqueId);
}
