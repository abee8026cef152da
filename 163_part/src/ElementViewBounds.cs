/*
 * Computes, for an element reference seen in a given view, a 3D bounding box and a padded
 * whole-number rectangle over its X and Y, and tells whether two such rectangles overlap. All
 * three values are worked out once in the constructor and only read afterwards. References into
 * linked models are followed into the link's document, and their box is brought back into host
 * coordinates with the link's transform.
 */
using System.Drawing;
using System.Runtime.Versioning;
using Autodesk.Revit.DB;
using Rectangle = System.Drawing.Rectangle;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ElementViewBounds
    {
        private readonly Reference _reference_lj;

        private readonly BoundingBoxXYZ _boundingBoxXyz_lj;

        /// <summary>
        /// Null when no bounding box could be found for the element in the view; OverlapsWith then
        /// reports false for any pair that includes this instance.
        /// </summary>
        private readonly Rectangle? _rectangleBoundingBox_lj;

        public ElementViewBounds(View viewOfARoom, Reference reference)
        {
            _reference_lj = reference;
            _boundingBoxXyz_lj = GetBoundingBox(viewOfARoom.Document, viewOfARoom, reference);
            _rectangleBoundingBox_lj = GetRectangleBoundingBox(_boundingBoxXyz_lj);
        }

        public Reference GetReference()
        {
            return _reference_lj;
        }

        public BoundingBoxXYZ GetBoundingBox()
        {
            return _boundingBoxXyz_lj;
        }

        public Rectangle? GetScreenRect()
        {
            return _rectangleBoundingBox_lj;
        }

        /// <summary>
        /// For a RevitLinkInstance the reference is turned into one inside the linked document and
        /// this method recurses there. Only the Min and Max corners of that result are mapped
        /// through GetTotalTransform, so the returned box is in the host's coordinates. Any other
        /// element gives its own view-specific box, which may be null.
        /// </summary>
        private BoundingBoxXYZ GetBoundingBox(Document document, View viewOfARoom, Reference reference)
        {
            Element element = document.GetElement(reference);
            if (element is RevitLinkInstance revitLinkInstance)
            {
                Document linkDocument = revitLinkInstance.GetLinkDocument();
                Reference boundingBox2 = reference.CreateReferenceInLink();
                BoundingBoxXYZ boundingBox = GetBoundingBox(linkDocument, viewOfARoom, boundingBox2);
                if (boundingBox == null)
                {
                    return null;
                }
                Transform totalTransform = revitLinkInstance.GetTotalTransform();
                BoundingBoxXYZ boundingBoxXYZ = new BoundingBoxXYZ();
                boundingBoxXYZ.Min = totalTransform.OfPoint(boundingBox.Min);
                boundingBoxXYZ.Max = totalTransform.OfPoint(boundingBox.Max);
                return boundingBoxXYZ;
            }
            return element.get_BoundingBox(viewOfARoom);
        }

        private Rectangle? GetRectangleBoundingBox(BoundingBoxXYZ bb)
        {
            if (bb == null)
            {
                return null;
            }
            // Rounds outward with a one-unit margin. For example, Min.X 3.4 and Max.X 7.2 give x =
            // (int)2.4 = 2 and width = (int)(7.2 - 2 + 2) = 7, so the rectangle spans 2 to 9. Z is
            // dropped.
            int x = (int)(bb.Min.X - 1.0);
            int y = (int)(bb.Min.Y - 1.0);
            int width = (int)(bb.Max.X - x + 2.0);
            int height = (int)(bb.Max.Y - y + 2.0);
            return new Rectangle(x, y, width, height);
        }

        public bool OverlapsWith(ElementViewBounds other)
        {
            if (!_rectangleBoundingBox_lj.HasValue)
            {
                return false;
            }
            if (!other._rectangleBoundingBox_lj.HasValue)
            {
                return false;
            }
            // Intersection, or containment in either direction, counts as overlap.
            if (!_rectangleBoundingBox_lj.Value.IntersectsWith(other._rectangleBoundingBox_lj.Value) && !_rectangleBoundingBox_lj.Value.Contains(other._rectangleBoundingBox_lj.Value))
            {
                return other._rectangleBoundingBox_lj.Value.Contains(_rectangleBoundingBox_lj.Value);
            }
            return true;
        }
    }
