/*
 * Places a material tag to the left of a planar legend face. The anchor is the mid-height point on
 * the face edge that lies leftmost in model X. The tag head is then shifted further left by half
 * the tag's width plus a scaled gap, and any leader end is pinned back onto the anchor point.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags.Positions
{
    public class LeftTagPositionCalculator : ITagPositionCalculator
    {
        private readonly double horizontalOffset;

        public LeftTagPositionCalculator(double horizontalOffsetInViewScale)
        {
            horizontalOffset = horizontalOffsetInViewScale;
        }

        public XYZ FindTargetPoint(PlanarFace legendComponentFace)
        {
            var bbox = legendComponentFace.GetBoundingBox();
            // When the face's X vector points against model X, growing U runs leftward, so the Max
            // U end is the left side.
            var u = legendComponentFace.XVector.DotProduct(XYZ.BasisX) < 0 ? bbox.Max.U : bbox.Min.U;
            return legendComponentFace.Evaluate(new UV(u, 0.5 * (bbox.Min.V + bbox.Max.V)));
        }

        public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace)
        {
            var view = (View) tag.Document.GetElement(tag.OwnerViewId);
            var tagBbox = tag.get_BoundingBox(view);
            // Half the tag width keeps its right edge clear of the anchor; the gap is multiplied
            // by view scale to turn paper distance into model distance. For example, width 0.2,
            // gap 0.01 and scale 50 give 0.1 + 0.5 = 0.6.
            var offset = 0.5 * (tagBbox.Max.X - tagBbox.Min.X) + horizontalOffset * view.Scale;
            tag.TagHeadPosition = FindTargetPoint(legendComponentFace) - offset * XYZ.BasisX;
            // Moving the head can drag the leader, so the leader end is set back on the face, but
            // only when the tag has a tagged reference.
            if (tag.GetTaggedReferences().FirstOrDefault() != null)
            {
                tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
            }
        }
    }
}
