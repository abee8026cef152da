/*
 * Wraps a floor element with its id and a settable Transform, plus accessors for its boundaries,
 * sketch, level and bounding box.
 */
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Sketches;

namespace RevitFloorHoleCaps.Entities
{
    public interface IFloor
    {
        ElementId Id { get; }

        Element Element { get; }

        Transform Transform { get; set; }
        
        Boundaries FindBoundaries();
        
        IFloorSketch GetSketch();

        Level GetLevel();
        
        BoundingBoxXYZ GetBoundingBox();


        
    }
}
