/*
 * Curve selection contract: lookups take a Reference or an XYZ, and several members act on
 * whatever is highlighted, deleting it, collecting its topo points, changing its elevation or
 * checking whether any exists.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS
{
    internal interface ISurfaceFromEdgeCollector
    {
        HighlightedCurve GetNearestCurve(Reference reference);
        CurveSet GetNearestCurveSet(Reference reference);
        ITopoPoint GetPoint(XYZ point);
        /// <summary>
        /// Init is the only member here that takes a Document.
        /// </summary>
        void Init(Document doc);
        void DeleteHighlighted();
        IList<ITopoPoint> GetTopoPointsFromHighlightedEntities();
        void ChangeElevationForHighlighted();
        Boolean AreHighlightedAny();
    }
}
