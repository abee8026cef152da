using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Architecture;

/// <summary>
/// Filters the anchor list against one wrapped element.
/// </summary>
internal interface ISegmentFilter
{
    IList<CurveAnchor> FilterSegments(ITopoElementWrapper p0, IList<CurveAnchor> p1);
}
