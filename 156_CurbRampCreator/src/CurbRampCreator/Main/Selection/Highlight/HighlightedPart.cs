/*
 * Holds one highlighted range on a curve as normalized start and end parameters, compared with a
 * tolerance of 0.00001, together with the id of a direct shape drawn for it through
 * InterfaceUtils.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Common;
using System.Collections.Generic;

namespace CurbRampCreator.Main.Selection.Highlight
{
    public class HighlightedPart
    {
        private readonly double _start;
        private readonly double _end;
        private ElementId _dirShape;
        public HighlightedPart(double start, double end)
        {
            _start = start;
            _end = end;
            _dirShape = ElementId.InvalidElementId;
        }

        public double Start => _start;
        public double End => _end;


        public bool IsFull()
        {
            bool ret = (System.Math.Abs(_start) < 0.00001) && (System.Math.Abs(_end - 1) < 0.00001);
            return ret;
        }

        /// <summary>
        /// Tests against the range widened by 0.00001 on both sides; with start 0.2 and end 0.5,
        /// the values 0.199995 and 0.500005 count as inside but 0.19999 does not.
        /// </summary>
        public bool IsInside(double value)
        {
            bool ret = (value > (_start - 0.00001)) && (value < (_end + 0.00001));
            return ret;
        }

        public bool IsSurround(HighlightedPart secondPart)
        {
            bool ret = IsInside(secondPart.Start) && IsInside(secondPart.End);
            return ret;
        }

        /// <summary>
        /// Passes the current id, which is InvalidElementId until CreateDirShape runs, and leaves
        /// the field unchanged afterwards.
        /// </summary>
        public void DeleteDirShape()
        {
            InterfaceUtils.Delete(new List<ElementId>() { _dirShape });
        }

        public void CreateDirShape(Curve curve)
        {
            _dirShape = InterfaceUtils.CreateDirShape(curve);
        }

        /// <summary>
        /// Each access builds a new instance covering 0..1.
        /// </summary>
        public static HighlightedPart Full => new HighlightedPart(0.0, 1.0);
    }
}
