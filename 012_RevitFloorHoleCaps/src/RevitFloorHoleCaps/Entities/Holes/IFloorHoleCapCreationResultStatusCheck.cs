/*
 * Contract that re-examines a cap creation result against the document and returns a result.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes
{
    public interface IFloorHoleCapCreationResultStatusCheck
    {
        FloorHoleCapCreationResult Check(Document document, FloorHoleCapCreationResult capCreationResult);
    }
}
