using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IBadgeResolver
{
    /// <summary>
    /// Takes a match mode, a document and element ids; the other overload takes no arguments.
    /// </summary>
    BadgeInfo ResolveBadge(SurfaceMatchMode p0, Document p1, IList<ElementId> p2);
    void ResolveBadge();
}
