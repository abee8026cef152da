namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Builds the linked-geometry report for an application.
/// </summary>
internal interface IReportBuilder
{
    System.Collections.Generic.IList<LinkedElementGeometry> BuildReport(Autodesk.Revit.UI.UIApplication uiApplication);
}
