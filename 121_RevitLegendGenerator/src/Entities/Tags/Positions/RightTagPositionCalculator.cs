/*
 * Mirror of the left placement: places a material tag to the right of a planar legend face. The
 * anchor is the mid-height point on the face edge that lies rightmost in model X. The head is
 * shifted right by half the tag width plus a scaled gap, and any leader end is pinned back onto
 * the anchor.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags.Positions
{
    public class RightTagPositionCalculator : ITagPositionCalculator
    {
        private readonly double horizontalOffset;

        public RightTagPositionCalculator(double horizontalOffsetInViewScale)
        {
            horizontalOffset = horizontalOffsetInViewScale;
        }

        public XYZ FindTargetPoint(PlanarFace legendComponentFace)
        {
            var bbox = legendComponentFace.GetBoundingBox();
            // A face whose X vector opposes model X has its rightmost edge at Min U, not Max U.
            var u = legendComponentFace.XVector.DotProduct(XYZ.BasisX) < 0 ? bbox.Min.U : bbox.Max.U;
            return legendComponentFace.Evaluate(new UV(u, 0.5 * (bbox.Min.V + bbox.Max.V)));
        }

        public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace)
        {
            var view = (View) tag.Document.GetElement(tag.OwnerViewId);
            var tagBbox = tag.get_BoundingBox(view);
            // For example, tag width 0.4, gap 0.02 and scale 20 give an offset of 0.2 + 0.4 = 0.6
            // model units.
            var offset = 0.5 * (tagBbox.Max.X - tagBbox.Min.X) + horizontalOffset * view.Scale;
            tag.TagHeadPosition = FindTargetPoint(legendComponentFace) + offset * XYZ.BasisX;
            // The leader end is reset only when a tagged reference exists, so the leader stays
            // attached to the face after the head moves.
            if (tag.GetTaggedReferences().FirstOrDefault() != null)
            {
                tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
            }
        }
    }
}
