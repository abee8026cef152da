/*
 * Places a tag centred below a legend component face. FindTargetPoint returns the midpoint of the
 * face's lowest edge. AdjustPosition moves the tag head down from that point by a view-scaled
 * offset plus half the tag's height, then points the leader end at the same point.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.Tags.Positions
{
    public class BottomTagPositionCalculator : ITagPositionCalculator
    {
        private readonly double _verticalOffsetInViewScale;

        public BottomTagPositionCalculator(double verticalOffsetInViewScale)
        {
            _verticalOffsetInViewScale = verticalOffsetInViewScale;
        }

        public XYZ FindTargetPoint(PlanarFace legendComponentFace)
        {
            var boundingBoxInFaceCoords = legendComponentFace.GetBoundingBox();

            // If the face's V axis points against world Y, the largest V is the lowest point in
            // world terms; otherwise the smallest V is. Either way the point lands on the bottom
            // edge.
            var headPosition = legendComponentFace.YVector.DotProduct(XYZ.BasisY) < 0.0
                                  ? boundingBoxInFaceCoords.Max.V
                                  : boundingBoxInFaceCoords.Min.V;

            return legendComponentFace.Evaluate(new UV((boundingBoxInFaceCoords.Min.U + boundingBoxInFaceCoords.Max.U) * 0.5,
                                                       headPosition));
        }

        public void AdjustPosition(IndependentTag tag, PlanarFace legendComponentFace)
        {
            var viewElement = (View) tag.Document.GetElement(tag.OwnerViewId);
            var bbox = tag.get_BoundingBox(viewElement);
            // Example: an offset of 2 at view scale 50 gives 100, and a tag 4 units tall adds 2,
            // so the head sits 102 below the edge midpoint and the tag's top clears it by about
            // 100.
            var verticalOffset = _verticalOffsetInViewScale * viewElement.Scale + bbox.GetHeight() * 0.5;

            tag.TagHeadPosition = FindTargetPoint(legendComponentFace) - verticalOffset * XYZ.BasisY;
            
            //From API documentation: "In cases when multiple tagged references exist, this simply sets it to be on
            //the last tagged end reference"
            if (tag.GetTaggedReferences().FirstOrDefault() is not null)
            { 
                tag.SetLeaderEnd(tag.GetTaggedReferences().First(), FindTargetPoint(legendComponentFace));
            }
        }
    }
}
