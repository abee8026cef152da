/*
 * Places a tag to the left of a planar face. It aims at the midpoint of the face's leftmost edge
 * in world X and sets the tag head a paper-scaled distance further left. The leader, if any, ends
 * at that midpoint.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public class LeftTagPositionCalculator : ITagPositionCalculator {
    private readonly double _horizontalOffsetInViewScale;

    public LeftTagPositionCalculator(double horizontalOffsetInViewScale) {
        _horizontalOffsetInViewScale = horizontalOffsetInViewScale;
    }

    /// <summary>
    /// When the face's X vector points against world X, larger U lies further left, so Max.U is the
    /// left edge; otherwise Min.U is. V is taken at the midpoint, so the point is the left edge's
    /// centre.
    /// </summary>
    public XYZ FindTargetPoint(PlanarFace legendComponentFace) {
        var boundingBox = legendComponentFace.GetBoundingBox();
        var xCoord      = legendComponentFace.XVector.DotProduct(XYZ.BasisX) < 0 ? boundingBox.Max.U : boundingBox.Min.U;

        return legendComponentFace.Evaluate(new UV(xCoord, 0.5 * (boundingBox.Min.V + boundingBox.Max.V)));
    }

    /// <summary>
    /// Half the tag's X extent in its view keeps the tag's right edge, not its centre, at the gap.
    /// Example: tag width 2, distance 0.01, scale 100 gives 1 + 1 = 2 units left of the target.
    /// Must run after the tag is created, since it reads the tag's box.
    /// </summary>
    public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace) {
        var document       = tag.Document;
        var view           = (View) document.GetElement(tag.OwnerViewId);
        var cropBox        = tag.get_BoundingBox(view);
        var viewHorizontalOffset = 0.5 * (cropBox.Max.X - cropBox.Min.X) + _horizontalOffsetInViewScale * view.Scale;

        tag.TagHeadPosition = FindTargetPoint(legendComponentFace) - viewHorizontalOffset * XYZ.BasisX;
        if (tag.GetTaggedReferences().FirstOrDefault() != null) {
            tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
        }
    }
}
