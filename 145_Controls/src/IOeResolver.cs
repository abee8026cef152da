using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IOeResolver
{
    ITopoElementWrapper ResolveOe(Document p0, ElementId p1);
    /// <summary>
    /// One overload looks up by element id, the other works from points and a kind.
    /// </summary>
    ITopoElementWrapper ResolveOe(Document p0, IList<XYZ> p1, Controls.TopoKind p2);
}
