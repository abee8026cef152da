using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Sets the current curve type.
/// </summary>
internal interface ICurveTypeSetter
{
    void SetCurveType(UIApplication uiApplication);
    /// <summary>
    /// Sets the type directly; the other overloads take it from the application or a default.
    /// </summary>
    void SetCurveType(EnvCurveType curveType);
    void SetCurveType();
}
