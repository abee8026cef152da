using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IOeResolver
{
    ITopoElementWrapper ResolveOe(Document p0, ElementId p1);
    /// <summary>
    /// One overload looks up by element id, the other works from points and a kind.
    /// </summary>
    ITopoElementWrapper ResolveOe(Document p0, IList<XYZ> p1, Controls.TopoKind p2);
}
