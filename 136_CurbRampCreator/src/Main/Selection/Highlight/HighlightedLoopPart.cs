/*
 * Groups some HighlightedCurve wrappers so they can be measured against a point and highlighted or
 * cleared as one unit; HighlightedLoop uses it for nearest-part lookup.
 */
namespace CurbRampCreator.Main.Selection.Highlight
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;

    public class HighlightedLoopPart
    {
        private readonly IList<HighlightedCurve> curves;

        public HighlightedLoopPart(IList<HighlightedCurve> highlightedCurves)
        {
            // Keeps the given list reference as is.
            this.curves = highlightedCurves;
        }

        public bool IsFullyHighlighted => this.curves.All(x => x.IsFullyHighlighted());

        /// <summary>
        /// Min throws InvalidOperationException if the part holds no curves.
        /// </summary>
        public double MinDistance(XYZ point)
        {
            var distance = this.curves
                .Select(x => x.Curve)
                .Min(x => x.Distance(point));
            return distance;
        }

        public void Unhighlight()
        {
            foreach (var curve in this.curves)
            {
                curve.Unhighlight();
            }
        }

        /// <summary>
        /// Marks each curve over its full normalized range, 0 to 1.
        /// </summary>
        public void Highlight()
        {
            foreach (var curve in this.curves)
            {
                curve.Highlight(0, 1);
            }
        }
    }
}
