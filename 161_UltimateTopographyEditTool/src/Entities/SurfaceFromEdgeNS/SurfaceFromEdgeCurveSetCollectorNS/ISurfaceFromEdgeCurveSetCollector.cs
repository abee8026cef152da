/*
 * Turns a flat list of Curve into a list of curve lists, with a CurveSetType argument steering the
 * result.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetCollectorNS
{
    internal interface ISurfaceFromEdgeCurveSetCollector
    {
        IList<List<Curve>> Collect(IList<Curve> curves, CurveSetType curveSetType);
    }
}
