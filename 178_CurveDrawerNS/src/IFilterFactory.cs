using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates an endpoint filter for a curve type.
/// </summary>
internal interface IFilterFactory
{
    /// <summary>
    /// The filter depends on both the application state and the curve type.
    /// </summary>
    IElementSelectionFilter CreateFilter(UIApplication uiApplication, EnvCurveType curveType);
}
