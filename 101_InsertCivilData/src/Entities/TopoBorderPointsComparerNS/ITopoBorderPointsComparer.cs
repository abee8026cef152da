/*
 * Contract that answers whether two TopographySurface objects have the same border points.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.TopoBorderPointsComparerNS
{
    internal interface ITopoBorderPointsComparer
    {
        bool AreTopoBorderPointsSame(TopographySurface topo1, TopographySurface topo2);
    }
}
