/*
 * Contract for choosing a tag's anchor point on a face and then repositioning the created tag.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public interface ITagPositionCalculator {
    XYZ FindTargetPoint(PlanarFace legendComponentFace);

    void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace);
}
