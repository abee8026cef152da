/*
 * Declares intersection of a Curve with a TopographySurface, returning the results as a list of
 * doubles.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS
{
    public interface ISlopePathLineIntersector
    {
        IList<double> GetIntersectionPoints(TopographySurface topo, Curve curve);    }
}
