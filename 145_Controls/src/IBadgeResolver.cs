using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IBadgeResolver
{
    /// <summary>
    /// Takes a match mode, a document and element ids; the other overload takes no arguments.
    /// </summary>
    BadgeInfo ResolveBadge(SurfaceMatchMode p0, Document p1, IList<ElementId> p2);
    void ResolveBadge();
}
