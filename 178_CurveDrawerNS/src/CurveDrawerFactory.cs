using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates the preview shape that a curve type is drawn with (CurveCommandFactory).
/// </summary>
internal interface CurveDrawerFactory
{
    CurveShape Create(UIApplication uiApplication, EnvCurveType curveType);
}
