using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Sketches
{
    /// <summary>
    /// Reads the sketch of a floor.
    /// </summary>
    public interface IFloorSketchFactory
    {
        IFloorSketch Create(Element floor);
    }
}
