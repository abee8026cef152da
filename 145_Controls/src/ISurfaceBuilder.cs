using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISurfaceBuilder
{
    ITopoElementWrapper BuildSurface(Document p0, ElementId p1);
    /// <summary>
    /// One overload builds from an id, the other from points.
    /// </summary>
    ITopoElementWrapper BuildSurface(Document p0, IList<XYZ> p1);
}
