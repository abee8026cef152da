/*
 * Describes a highlighted span of normalized curve parameters, compared with a tolerance of 1e-05.
 * It also holds the id of a shape element created for it through InterfaceUtils.
 */
namespace CurbRampCreator.Main.Selection.Highlight
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using CurbRampCreator.Common;

    public class HighlightedPart
    {
        private readonly double start;
        private readonly double end;
        /// <summary>
        /// InvalidElementId until CreateDirShape runs; DeleteDirShape passes whatever id is held.
        /// </summary>
        private ElementId shapeId;

        public HighlightedPart(double start, double end)
        {
            this.start = start;
            this.end = end;
            this.shapeId = ElementId.InvalidElementId;
        }

        public double Start => this.start;

        public double End => this.end;

        /// <summary>
        /// Builds a new 0 to 1 instance on each access.
        /// </summary>
        public static HighlightedPart Full => new HighlightedPart(0, 1);

        public bool IsFull()
        {
            var res = Math.Abs(this.start) < 1e-05 && Math.Abs(this.end - 1) < 1e-05;
            return res;
        }

        public bool IsInside(double value)
        {
            // Bounds are widened by the tolerance on each side; with start 0.2 and end 0.5,
            // 0.199995 counts as inside and 0.50002 does not.
            var res = value > this.start - 1e-05 && value < this.end + 1e-05;
            var isOnBorder = res;
            return isOnBorder;
        }

        /// <summary>
        /// True when both ends of the other span lie within this one, tolerance included.
        /// </summary>
        public bool IsSurround(HighlightedPart secondPart)
        {
            var res = this.IsInside(secondPart.Start) && this.IsInside(secondPart.End);
            return res;
        }

        public void DeleteDirShape()
        {
            InterfaceUtils.Delete(new List<ElementId>() { this.shapeId });
        }

        public void CreateDirShape(Curve curve)
        {
            this.shapeId = InterfaceUtils.CreateDirShape(curve);
        }
    }
}
