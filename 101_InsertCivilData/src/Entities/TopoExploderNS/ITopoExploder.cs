/*
 * Contract that explodes a TopographySurface and returns a ViewResult, with the resulting surface
 * passed back through an out parameter.
 */
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.TopoExploderNS
{
    internal interface ITopoExploder
    {
        ViewResult Explode(TopographySurface topo, out TopographySurface resultTopo);
    }
}
