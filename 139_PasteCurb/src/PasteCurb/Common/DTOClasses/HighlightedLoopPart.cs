/*
 * Groups a subset of HighlightedCurves so they can be highlighted, unhighlighted, tested and
 * measured together. A part counts as fully highlighted only when every curve in it is.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteCurb.Common.DTOClasses
{
    public class HighlightedLoopPart
    {
        private readonly IList<HighlightedCurve> _highlightedCurves;

        public HighlightedLoopPart(IList<HighlightedCurve> highlightedCurves)
        {
            _highlightedCurves = highlightedCurves;
        }

        public bool IsFullyHighlighted => _highlightedCurves.All(c => c.IsFullyHighlighted());

        public double MinDistance(XYZ point)
        {
            // Enumerable.Min throws if the part has no curves.
            return _highlightedCurves.Select(c => c.Curve).Min(c => c.Distance(point));
        }

        public void Unhighlight()
        {
            foreach (var hCurve in _highlightedCurves)
            {
                hCurve.Unhighlight();
            }
        }

        public void Highlight()
        {
            foreach (var hCurve in _highlightedCurves)
            {
                // Highlighting 0 to 1 merges with, and replaces, any parts already on the curve.
                hCurve.Highlight(0, 1);
            }
        }
    }
}
