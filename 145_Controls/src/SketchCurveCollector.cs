using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchCurveCollector: ISketchConverter
{
    /// <summary>
    /// Document used to collect sketch curves.
    /// </summary>
    private Document _document;
}
