using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Finds the offset of a curve toward the cursor (OffsetCurveFinder).
/// </summary>
internal interface OffsetCalculator
{
    Autodesk.Revit.DB.Curve FindOffsetCurve(UIDocument uiDocument, Reference reference, double distance, System.Drawing.Point cursor);

    int FindOffsetIndex(UIDocument uiDocument, Autodesk.Revit.DB.Curve curve, double distance, System.Drawing.Point cursor);

    Autodesk.Revit.DB.XYZ ProjectToPlane(UIDocument uiDocument, Autodesk.Revit.DB.XYZ point, Plane plane);
}
