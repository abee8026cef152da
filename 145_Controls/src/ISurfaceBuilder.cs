using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

internal interface ISurfaceBuilder
{
    ITopoElementWrapper BuildSurface(Document p0, ElementId p1);
    /// <summary>
    /// One overload builds from an id, the other from points.
    /// </summary>
    ITopoElementWrapper BuildSurface(Document p0, IList<XYZ> p1);
}
