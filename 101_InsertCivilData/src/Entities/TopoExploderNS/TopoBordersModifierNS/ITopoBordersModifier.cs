/*
 * Contract that adds points on intersections to an editable TopographySurface, using an initial
 * one, and returns a surface.
 */
using Autodesk.Revit.DB.Architecture;

namespace InsertCivilData.Entities.TopoExploderNS.TopoBordersModifierNS
{
    internal interface ITopoBordersModifier
    {
        TopographySurface AddPointsOnIntersection(TopographySurface editableTopo, TopographySurface iniTopo);
    }
}
