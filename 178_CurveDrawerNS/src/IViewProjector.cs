using System.Linq;
using System.Collections.Generic;
using System;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Projects points and curves onto a view or sketch plane.
/// </summary>
internal interface IViewProjector
{
    /// <summary>
    /// Sets the view and plane that the later projections use.
    /// </summary>
    void Project3(View view, Plane plane);
    XYZ Project2(XYZ point);
    Transform Project8();
    XYZ Project5(Line line);
    Curve Project7(Curve curve);
    void Project6(Document document, Plane plane);
    bool Project4(View view);
    /// <summary>
    /// Returns false for views where sketching is not allowed.
    /// </summary>
    bool IsSuitableView(View view);

    void ConfigureDirectShapeOptions(DirectShape directShape, bool paint);
}
