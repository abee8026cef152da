/*
 * Places a material tag above a planar legend face. The anchor is the horizontal middle of
 * whichever face edge lies highest in model Y. The head then moves up by a scaled gap plus half
 * the tag's height. Unlike the horizontal placements, the leader end is reset only when the tag
 * actually has a leader.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.Tags.Positions
{
    public class TopTagPositionCalculator : ITagPositionCalculator
    {
        private readonly double verticalOffset;

        public TopTagPositionCalculator(double verticalOffsetInViewScale)
        {
            verticalOffset = verticalOffsetInViewScale;
        }

        public XYZ FindTargetPoint(PlanarFace legendComponentFace)
        {
            var bbox = legendComponentFace.GetBoundingBox();
            // If the face's Y vector points against model Y, growing V runs downward, so Min V is
            // the top edge.
            var v = legendComponentFace.YVector.DotProduct(XYZ.BasisY) < 0 ? bbox.Min.V : bbox.Max.V;
            return legendComponentFace.Evaluate(new UV(0.5 * (bbox.Min.U + bbox.Max.U), v));
        }

        public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace)
        {
            var view = (View) tag.Document.GetElement(tag.OwnerViewId);
            var tagBbox = tag.get_BoundingBox(view);
            // For example, gap 0.01, scale 100 and tag height 0.3 give an offset of 1.0 + 0.15 =
            // 1.15.
            var offset = verticalOffset * view.Scale + 0.5 * tagBbox.GetHeight();
            tag.TagHeadPosition = FindTargetPoint(legendComponentFace) + offset * XYZ.BasisY;
            if (tag.HasLeader && tag.GetTaggedReferences().FirstOrDefault() != null)
            {
                tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
            }
        }
    }
}
