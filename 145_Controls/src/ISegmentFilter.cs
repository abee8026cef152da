using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Filters the anchor list against one wrapped element.
/// </summary>
internal interface ISegmentFilter
{
    IList<CurveAnchor> FilterSegments(ITopoElementWrapper p0, IList<CurveAnchor> p1);
}
