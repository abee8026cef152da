/*
 * Contract that removes interior points from a TopographySurface within a tolerance.
 */
using Autodesk.Revit.DB.Architecture;

namespace InsertCivilData.Entities.TopoInteriorPointsRemoverNS
{
    internal interface ITopoInteriorPointsRemover
    {
        void Remove(TopographySurface topo, double tolerance);
    }
}
