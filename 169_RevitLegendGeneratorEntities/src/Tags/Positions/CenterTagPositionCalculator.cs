/*
 * Puts a tag head exactly at the centre of a planar face's UV bounding box, with no offset and no
 * leader handling; used whenever tags have no leader.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public class CenterTagPositionCalculator : ITagPositionCalculator {
    public XYZ FindTargetPoint(PlanarFace legendComponentFace) {
        var boundingBox = legendComponentFace.GetBoundingBox();
        // Averaging the Min and Max UV corners gives the box centre, which Evaluate maps to a
        // model point.
        return legendComponentFace.Evaluate(0.5 * (boundingBox.Min + boundingBox.Max));
    }

    public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace) {
        tag.TagHeadPosition = FindTargetPoint(legendComponentFace);
    }
}
