/*
 * Contract that expands a given TopographySurface and returns nothing.
 */
using Autodesk.Revit.DB.Architecture;

namespace InsertCivilData.Entities.TopoExpanderNS
{
    internal interface ITopoExpander
    {
        void Expand(TopographySurface topo);
    }
}
