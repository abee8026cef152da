/*
 * Places a tag below a planar face of a legend component. It aims at the midpoint of the face's
 * lowest edge in world Y and sets the tag head a fixed paper distance further down. The leader, if
 * any, ends at that midpoint.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public class BottomTagPositionCalculator : ITagPositionCalculator {
    private readonly double _verticalOffsetInViewScale;

    public BottomTagPositionCalculator(double verticalOffsetInViewScale) {
        _verticalOffsetInViewScale = verticalOffsetInViewScale;
    }

    /// <summary>
    /// Picks the UV point whose world position is the bottom-centre of the face's UV bounding box.
    /// If the face's Y vector points against world Y, larger V means lower in the world, so Max.V
    /// is the bottom. Otherwise Min.V is. U is taken at the box's midpoint.
    /// </summary>
    public XYZ FindTargetPoint(PlanarFace legendComponentFace) {
        var boundingBox = legendComponentFace.GetBoundingBox();
        var yCoord = legendComponentFace.YVector.DotProduct(XYZ.BasisY) < 0 ? boundingBox.Max.V : boundingBox.Min.V;

        return legendComponentFace.Evaluate(new UV(0.5 * (boundingBox.Min.U + boundingBox.Max.U), yCoord));
    }

    /// <summary>
    /// Must run after the tag exists, because the tag's own box in its view sets the offset.
    /// Example: a distance of 0.01 at view scale 50 gives 0.5 model units. Half of GetHeight is
    /// added so the gap is measured from the tag's edge, not its centre.
    /// </summary>
    public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace) {
        var document     = tag.Document;
        var view         = (View) document.GetElement(tag.OwnerViewId);
        var cropBox      = tag.get_BoundingBox(view);
        var viewVerticalOffset = _verticalOffsetInViewScale * view.Scale + 0.5 * cropBox.GetHeight();

        tag.TagHeadPosition = FindTargetPoint(legendComponentFace) - viewVerticalOffset * XYZ.BasisY;
        if (tag.GetTaggedReferences().FirstOrDefault() != null) {
            tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
        }
    }
}
