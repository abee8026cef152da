using Autodesk.Revit.DB;
using System;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Finds the transform that aligns one curve onto another (CurveAlignmentCalculator).
/// </summary>
internal interface AlignTransformCalculator
{
    Transform GetTMatr(Document doc, Curve c1, Curve c2);

    Curve GetTransformedCurve(Document doc, Curve c1, Curve c2);
}
