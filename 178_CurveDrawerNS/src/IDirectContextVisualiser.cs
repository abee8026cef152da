using Autodesk.Revit.DB.DirectContext3D;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Shows curves through DirectContext3D.
/// </summary>
internal interface IDirectContextVisualiser
{
    void Visualise(UIApplication uiApplication);
    /// <summary>
    /// Replaces the curves currently shown.
    /// </summary>
    void Visualise(IList<Curve> curves);
    void Visualise(bool value);
    /// <summary>
    /// Returns the render buffer cached for this view.
    /// </summary>
    MultiCachedBuffer Visualise(View view);
}
