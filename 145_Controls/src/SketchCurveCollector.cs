using Autodesk.Revit.DB;

internal sealed class SketchCurveCollector: ISketchConverter
{
    /// <summary>
    /// Document used to collect sketch curves.
    /// </summary>
    private Document _document;
}
