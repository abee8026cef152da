using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Only the bool overload returns anchors.
/// </summary>
internal interface IPointManager
{
    void ManagePoints(Document p0);
    /// <summary>
    /// Takes a reference and a number together.
    /// </summary>
    void ManagePoints(Reference p0, double p1);
    IList<CurveAnchor> ManagePoints(bool p0);
    void ManagePoints(double p0);
}
