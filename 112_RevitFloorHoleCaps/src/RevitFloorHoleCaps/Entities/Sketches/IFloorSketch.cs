using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Sketches
{
    /// <summary>
    /// The sketch of a floor: its elevation and its outer loops (counterclockwise) with a box around them.
    /// </summary>
    public interface IFloorSketch
    {
        double Elevation { get; }

        IReadOnlyCollection<CurveLoop> OuterLoopBoundingBoxes { get; }

        IReadOnlyCollection<CurveLoop> OuterLoops { get; }
    }
}
