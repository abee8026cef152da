using Autodesk.Revit.DB;
using System.Linq;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Activates views in the user interface.
/// </summary>
internal interface IViewActivator
{
    void Activate(UIDocument uiDocument);
    /// <summary>
    /// Activates each view in the list in turn.
    /// </summary>
    void Activate(IList<UIView> uiViews);

    IList<PlanarCurveClipper> GetCropRegions(View view);

    void On(View view);
}
