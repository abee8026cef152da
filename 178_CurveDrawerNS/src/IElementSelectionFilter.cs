using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
/// <summary>
/// Decides whether a curve endpoint can be selected.
/// </summary>
internal interface IElementSelectionFilter
{
    /// <summary>
    /// Returns false to block selecting that endpoint.
    /// </summary>
    bool AllowSelection(CurveEndpoint endpoint);
    /// <summary>
    /// What the last selection drew: its curves, the endpoint the next one starts from, the curve
    /// type's capabilities and the settings the curves are made with.
    /// </summary>
    IList<Curve> GetCurves();
    CurveEndpoint GetEndpoint();
    CurveTypeCapabilities GetCapabilities();
    CurveSettings GetCurveSettings();
}
