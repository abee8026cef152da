/*
 * Records a chosen Revit element and its id, with highlight and filled-region flags and the id of
 * an associated direct shape. A new instance starts with invalid ids, a null element and both
 * flags false.
 */
using Autodesk.Revit.DB;

namespace TreeAreaOutline.Entities
{
    public class PickedElement
    {
        private ElementId _elementId;
        private Element _element;
        private bool _isHighlighted;
        private bool _isFilledRegion;
        private ElementId _directShapeId;

        public PickedElement()
        {
            _elementId = ElementId.InvalidElementId;
            _element = null;
            _isHighlighted = false;
            _isFilledRegion = false;
            _directShapeId = ElementId.InvalidElementId;
        }

        public ElementId ElementId { get => _elementId; set => _elementId = value; }
        public Element Element { get => _element; set => _element = value; }
        public bool IsHighlighted { get => _isHighlighted; set => _isHighlighted = value; }
        public bool IsFilledRegion { get => _isFilledRegion; set => _isFilledRegion = value; }
        public ElementId DirectShapeId { get => _directShapeId; set => _directShapeId = value; }
    }
}
