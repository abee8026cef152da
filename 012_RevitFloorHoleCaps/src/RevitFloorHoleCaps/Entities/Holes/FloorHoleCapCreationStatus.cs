/*
 * Outcome of one cap attempt: success, a shape failure, geometry consumed by an opening, or
 * cancellation.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes
{
    public enum FloorHoleCapCreationStatus
    {
        Success,
        FailedToCreateShape,
        GeometryConsumedByOpening,
        Canceled
    }
}
