/*
 * Finds the midpoint of a face's UV bounding box and places the tag head there, so the tag sits
 * over the middle of the face with no offset.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags.Positions
{
    public class CenterTagPositionCalculator : ITagPositionCalculator
    {
        public XYZ FindTargetPoint(PlanarFace legendComponentFace)
        {
            var bbox = legendComponentFace.GetBoundingBox();
            return legendComponentFace.Evaluate(0.5 * (bbox.Min + bbox.Max));
        }

        public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace)
        {
            // The head lands exactly on the face centre, with no shift for the tag's own size.
            tag.TagHeadPosition = FindTargetPoint(legendComponentFace);
        }
    }
}
