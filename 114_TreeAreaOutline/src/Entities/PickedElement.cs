/*
 * Wraps a picked element with its id, a highlight flag, a filled-region flag and a DirectShape id.
 * The parameterless constructor leaves both ids invalid and the element null. The element
 * constructor copies the id and flags filled regions, while DirectShapeId stays invalid until set.
 * All properties are plain stores with no checks or notification.
 */
using Autodesk.Revit.DB;

namespace TreeAreaOutline.Entities
{
    public class PickedElement
    {
        private ElementId _id;
        private Element _element;
        private bool _isHighlighted;
        private bool _isFilledRegion;
        private ElementId _directShapeId;

        /// <summary>
        /// Both ids start as InvalidElementId rather than null, so a fresh instance can be compared
        /// against InvalidElementId.
        /// </summary>
        public PickedElement()
        {
            _id = ElementId.InvalidElementId;
            _element = null;
            _isHighlighted = false;
            _isFilledRegion = false;
            _directShapeId = ElementId.InvalidElementId;
        }

        /// <summary>
        /// Kept separately from Element, and the list helpers compare by this id. The two must be
        /// kept in step by the caller.
        /// </summary>
        /// <summary>
        /// The element as picked; a filled region is marked as one.
        /// </summary>
        public PickedElement(Element element) : this()
        {
            _element = element;
            _id = element.Id;
            _isFilledRegion = element is FilledRegion;
        }

        public ElementId ElementId
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public Element Element
        {
            get
            {
                return _element;
            }
            set
            {
                _element = value;
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                _isHighlighted = value;
            }
        }

        public bool IsFilledRegion
        {
            get
            {
                return _isFilledRegion;
            }
            set
            {
                _isFilledRegion = value;
            }
        }

        public ElementId DirectShapeId
        {
            get
            {
                return _directShapeId;
            }
            set
            {
                _directShapeId = value;
            }
        }
    }
}
