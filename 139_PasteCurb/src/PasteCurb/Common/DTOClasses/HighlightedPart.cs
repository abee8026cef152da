/*
 * Holds one highlighted range of normalized curve parameters together with the id of the shape
 * drawn for it. The id starts invalid and is set by CreateDirShape.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Entities.InterfaceMangerNS;

namespace PasteCurb.Common.DTOClasses
{
    public class HighlightedPart
    {
        private readonly double _start;
        private readonly double _end;
        private ElementId _dirShapeId;
        public HighlightedPart(double start, double end)
        {
            _start = start;
            _end = end;
            _dirShapeId = ElementId.InvalidElementId;
        }

        public double Start => _start;
        public double End => _end;

        public bool IsFull()
        {
            // Both ends must be within 1e-5 of 0 and 1.
            return Math.Abs(_start) < 0.00001 && Math.Abs(_end - 1) < 0.00001;
        }

        public bool IsInside(double value)
        {
            // The range is widened by 1e-5 on each side, so values at its ends count as inside.
            return value > _start - 0.00001 && value < _end + 0.00001;
        }

        public bool IsSurround(HighlightedPart secondPart)
        {
            return IsInside(secondPart.Start) && IsInside(secondPart.End);
        }

        public void DeleteDirShape()
        {
            // If CreateDirShape was never called, the id passed here is InvalidElementId.
            InterfaceManager.Delete(new List<ElementId>(1) { _dirShapeId });
        }

        public void CreateDirShape(Curve curve)
        {
            _dirShapeId = InterfaceManager.CreateDirShape(curve);
        }

        /// <summary>
        /// Each access returns a new instance with no shape.
        /// </summary>
        public static HighlightedPart Full => new HighlightedPart(0, 1);
    }
}
