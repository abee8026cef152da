using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.Holes.Visualization;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Creates the preview element of one opening and returns its id.
    /// </summary>
    internal interface IHoleProfileVisualizationElementFactory
    {
        ElementId CreateVisualization(IHoleProfile holeProfile, HoleProfileVisualizationCreationOptions options);
    }
}
