using System.Linq;
using System.Collections.Generic;
using System;
using Microsoft.Practices.Unity;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Turns a view so that it faces the given plane.
/// </summary>
internal interface IViewPlaneAligner
{
    /// <summary>
    /// This changes the view's orientation, which may need a transaction.
    /// </summary>
    void AlignToPlane(View view, Plane plane);

}
