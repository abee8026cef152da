/*
 * Produces CurveSet lists from one Revit element through two queries, Get and GetContourCurveSets,
 * each taking only that element.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetFactoryNS
{
    internal interface ISurfaceFromEdgeCurveSetFactory
    {
        IList<CurveSet> Get(Element elem);
        IList<CurveSet> GetContourCurveSets(Element elemet);
    }
}
