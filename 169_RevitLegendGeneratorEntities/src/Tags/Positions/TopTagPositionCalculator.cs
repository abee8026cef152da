/*
 * Places a tag above a planar face. It aims at the midpoint of the face's top edge in world Y and
 * sets the tag head a paper-scaled distance higher. The leader, if any, ends at that midpoint.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.Tags.Positions;

public class TopTagPositionCalculator : ITagPositionCalculator {
    private readonly double _verticalOffsetInViewScale;

    public TopTagPositionCalculator(double verticalOffsetInViewScale) {
        _verticalOffsetInViewScale = verticalOffsetInViewScale;
    }

    /// <summary>
    /// This mirrors the bottom calculator: a face whose Y vector opposes world Y has its top at
    /// Min.V, otherwise at Max.V. U is taken at the midpoint.
    /// </summary>
    public XYZ FindTargetPoint(PlanarFace legendComponentFace) {
        var boundingBox = legendComponentFace.GetBoundingBox();
        var yCoord = legendComponentFace.YVector.DotProduct(XYZ.BasisY) < 0 ? boundingBox.Min.V : boundingBox.Max.V;

        return legendComponentFace.Evaluate(new UV(0.5 * (boundingBox.Min.U + boundingBox.Max.U), yCoord));
    }

    /// <summary>
    /// Half of GetHeight for the tag's box is added to the scaled distance so the gap is measured
    /// from the tag's lower edge. Example: height 1, distance 0.01, scale 50 gives 0.5 + 0.5 = 1
    /// unit above the target.
    /// </summary>
    public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace) {
        var document     = tag.Document;
        var view         = (View) document.GetElement(tag.OwnerViewId);
        var cropBox      = tag.get_BoundingBox(view);
        var viewVerticalOffset = _verticalOffsetInViewScale * view.Scale + 0.5 * cropBox.GetHeight();

        tag.TagHeadPosition = FindTargetPoint(legendComponentFace) + viewVerticalOffset * XYZ.BasisY;
        if (tag.GetTaggedReferences().FirstOrDefault() != null) {
            tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
        }
    }
}
