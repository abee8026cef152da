/*
 * Contract for version-specific topography queries: which topo element ids to use, and their
 * curves.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal interface ITopoProvider
{
    public List<ElementId> GetVisibleTopoIds(Document doc, View3D V3D);

    public List<ElementId> GetElementIdBeforeCurrentPhaseTopo(Document doc);

    /// <summary>
    /// The bounds come as max before min, for X then Y.
    /// </summary>
    public List<Curve> GetTopo(List<ElementId> elIds, Document doc, double MaxX, double MinX, double MaxY, double MinY);
}
