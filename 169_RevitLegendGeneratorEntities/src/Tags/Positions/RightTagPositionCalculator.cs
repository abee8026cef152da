/*
 * Places a tag to the right of a planar face. It aims at the midpoint of the face's rightmost edge
 * in world X and sets the tag head a paper-scaled distance further right. The leader, if any, ends
 * at that midpoint.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public class RightTagPositionCalculator : ITagPositionCalculator {
    private readonly double _horizontalOffsetInViewScale;

    public RightTagPositionCalculator(double horizontalOffsetInViewScale) {
        _horizontalOffsetInViewScale = horizontalOffsetInViewScale;
    }

    /// <summary>
    /// This mirrors the left calculator: a face whose X vector opposes world X has its right edge
    /// at Min.U, otherwise at Max.U. V is taken at the midpoint.
    /// </summary>
    public XYZ FindTargetPoint(PlanarFace legendComponentFace) {
        var boundingBox = legendComponentFace.GetBoundingBox();
        var xCoord      = legendComponentFace.XVector.DotProduct(XYZ.BasisX) < 0 ? boundingBox.Min.U : boundingBox.Max.U;

        return legendComponentFace.Evaluate(new UV(xCoord, 0.5 * (boundingBox.Min.V + boundingBox.Max.V)));
    }

    /// <summary>
    /// Half the tag's X extent plus the distance times view scale keeps the tag's left edge at the
    /// gap. Example: width 2, distance 0.01, scale 100 puts the head 2 units right of the target.
    /// The tag's box is read, so the tag must already exist.
    /// </summary>
    public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace) {
        var document       = tag.Document;
        var view           = (View) document.GetElement(tag.OwnerViewId);
        var cropBox        = tag.get_BoundingBox(view);
        var viewHorizontalOffset = 0.5 * (cropBox.Max.X - cropBox.Min.X) + _horizontalOffsetInViewScale * view.Scale;

        tag.TagHeadPosition = FindTargetPoint(legendComponentFace) + viewHorizontalOffset * XYZ.BasisX;
        if (tag.GetTaggedReferences().FirstOrDefault() != null) {
            tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
        }
    }
}
