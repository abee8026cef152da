using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The preview shape of each curve type: a line with its length dimensions, an arc or circle with
/// its radius handles, an ellipse with its axes, and any other curve with its end handles.
/// </summary>
internal sealed class CurveCommandFactory : CurveDrawerFactory
{
    public CurveShape Create(UIApplication uiApplication, EnvCurveType curveType)
    {
        switch (curveType)
        {
            case EnvCurveType.Line:
            case EnvCurveType.Rectangle:
                return new LinearGuideTool(uiApplication);
            case EnvCurveType.ArcByThreePoints:
            case EnvCurveType.ArcByTangent:
            case EnvCurveType.Circle:
            case EnvCurveType.LineFillet:
                return new RadialArcCommand(uiApplication);
            case EnvCurveType.Ellipse:
            case EnvCurveType.PartialEllipse:
                return new EllipseGuideView(uiApplication);
            default:
                return new CurveGuideTool(uiApplication);
        }
    }
}
