/// <summary>
/// Builds the linked-geometry report for an application.
/// </summary>
internal interface IReportBuilder
{
    System.Collections.Generic.IList<LinkedElementGeometry> BuildReport(Autodesk.Revit.UI.UIApplication uiApplication);
}
