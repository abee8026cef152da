using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The drawing tool of each curve type: lines, arcs by three points or by tangent, fillets, spirals,
/// inscribed curves, circles and curves picked from references have their own tools; every other
/// type (rectangle, splines, ellipses) is drawn point by point.
/// </summary>
internal sealed class FilterFactory : IFilterFactory
{
    public IElementSelectionFilter CreateFilter(UIApplication uiApplication, EnvCurveType curveType)
    {
        switch (curveType)
        {
            case EnvCurveType.Line:
                return new CurveDrawingTool(uiApplication);
            case EnvCurveType.ArcByThreePoints:
                return new CurveDrawingTool4(uiApplication);
            case EnvCurveType.ArcByTangent:
                return new CurveDrawingTool5(uiApplication);
            case EnvCurveType.LineFillet:
                return new CurveFilletCommand(uiApplication);
            case EnvCurveType.LineFilletSpiral:
                return new LineFilletSpiralTool(uiApplication);
            case EnvCurveType.SpiralByTangent:
                return new AlignmentCurveTool(uiApplication);
            case EnvCurveType.InscribedCurve:
                return new CurveDrawingTool2(uiApplication);
            case EnvCurveType.Circle:
                return new CurveSketchTool(uiApplication, curveType);
            case EnvCurveType.FromReference:
            case EnvCurveType.Common:
                return new CurvePickCommand(uiApplication);
            default:
                return new CurveDrawTool(uiApplication, curveType);
        }
    }
}
