/*
 * Implements the topography provider by forwarding each call unchanged to the static After24
 * helpers, adding no logic.
 */
using System.Collections.Generic;
using UEConnAfter24;
using Autodesk.Revit.DB;

internal sealed class Revit2024TopoProvider : ITopoProvider
{
    public List<ElementId> GetVisibleTopoIds(Document doc, View3D V3D)
    {
        return After24.GetVisibleTopoIds(doc, V3D);
    }

    public List<ElementId> GetElementIdBeforeCurrentPhaseTopo(Document doc)
    {
        return After24.GetElementIdBeforeCurrentPhaseTopo(doc);
    }

    /// <summary>
    /// GetTopo maps to the helper GetTopoLines; all arguments pass in the same order.
    /// </summary>
    public List<Curve> GetTopo(List<ElementId> elIds, Document doc, double MaxX, double MinX, double MaxY, double MinY)
    {
        return After24.GetTopoLines(elIds, doc, MaxX, MinX, MaxY, MinY);
    }
}
