/*
 * Groups a run of HighlightedCurve objects so they can be measured against a point and highlighted
 * or unhighlighted together. The constructor keeps the list it is given without copying it, so
 * later changes to that list or to its curves show through here.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Main.Selection.Highlight
{
    public class HighlightedLoopPart
    {
        private readonly IList<HighlightedCurve> _highlightedCurves;

        public HighlightedLoopPart(IList<HighlightedCurve> highlightedCurves)
        {
            _highlightedCurves = highlightedCurves;
        }

        /// <summary>
        /// True for an empty group.
        /// </summary>
        public bool IsFullyHighlighted => _highlightedCurves.All(curve => curve.IsFullyHighlighted());

        /// <summary>
        /// Min throws InvalidOperationException when the group has no curves.
        /// </summary>
        public double MinDistance(XYZ point)
        {
            var ret = _highlightedCurves.Select(curve => curve.Curve).Min(curve => curve.Distance(point));
            return ret;
        }

        public void Unhighlight()
        {
            foreach (HighlightedCurve highlightedCurve in _highlightedCurves)
            {
                highlightedCurve.Unhighlight();
            }
        }

        public void Highlight()
        {
            foreach (HighlightedCurve highlightedCurve in _highlightedCurves)
            {
                highlightedCurve.Highlight(0, 1);
            }
        }
    }
}
