/*
 * Records which normalized parameter ranges (0 to 1) of one curve are highlighted. Each range is a
 * HighlightedPart that owns a shape created through InterfaceManager. Highlight merges a new range
 * with any parts that hold its ends, drops the parts the merged range covers, deletes their
 * shapes, and draws one shape for the result. GetCurbCurves turns each part into a sub-curve
 * tagged with the host id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Utils.GeomUtilsNS;

namespace PasteCurb.Common.DTOClasses
{
    public class HighlightedCurve
    {
        private readonly Curve _curve;
        private IList<HighlightedPart> _highlightedParts;
        private ElementId _hostId;
        public HighlightedCurve(Curve curve, ElementId hostId)
        {
            _curve = curve;
            _highlightedParts = new List<HighlightedPart>();
            _hostId = hostId;
        }

        public Curve Curve => _curve;

        public bool IsAnyPartHighlighted => _highlightedParts.Any();
        
        public bool IsFullyHighlighted()
        {
            // This holds only when exactly one part exists and it spans 0 to 1.
            return _highlightedParts.Count == 1 && _highlightedParts[0].IsFull();
        }

        public void Highlight(double start, double end)
        {
            // An end that falls inside an existing part is widened to that part's edge. With a
            // part [0.2, 0.5], Highlight(0.4, 0.8) becomes [0.2, 0.8], and the old part is then
            // surrounded and removed.
            double effectiveStart = _highlightedParts.FirstOrDefault(p => p.IsInside(start))?.Start ?? start;
            double effectiveEnd = _highlightedParts.FirstOrDefault(p => p.IsInside(end))?.End ?? end;
            // Empty or reversed ranges, within 1e-10, change nothing.
            if(effectiveStart >= effectiveEnd - 1E-10) return;
            HighlightedPart hPart = new HighlightedPart(effectiveStart, effectiveEnd);
            var hCurve = GetCurveForHPart(hPart);
            // If no sub-curve can be cut, the parts and shapes stay as they were.
            if(hCurve is null) return;

            var containedParts = _highlightedParts.Where(hPart.IsSurround).ToList();
            _highlightedParts = _highlightedParts.Except(containedParts).ToList();
            _highlightedParts.Add(hPart);
            foreach (var containedPart in containedParts)
            {
                containedPart.DeleteDirShape();
            }
            hPart.CreateDirShape(hCurve);
        }

        private IList<Curve> GetCurvesPerHParts()
        {
            return _highlightedParts.Select(GetCurveForHPart).ToList();
        }

        private Curve GetCurveForHPart(HighlightedPart hPart)
        {
            // A full part reuses the whole curve without splitting it.
            if (hPart.IsFull()) return Curve;
            
            var point1 = Curve.Evaluate(hPart.Start, true);
            var point2 = Curve.Evaluate(hPart.End, true);
            // The curve is cut at the start point and side 1 is kept, then cut at the end point
            // and side 0 is kept. If the first cut gives null, the second cut is made on the whole
            // curve. The result can be null, which Highlight checks.
            Curve partCurve = GeomUtils.MakeSplit(GeomUtils.MakeSplit(Curve, point1, 1) ?? Curve, point2, 0); 
            return partCurve;
        }

        public void Unhighlight()
        {
            foreach (var hPart in _highlightedParts)
            {
                hPart.DeleteDirShape();
            }

            // The list is cleared only after every part's shape has been deleted.
            _highlightedParts = new List<HighlightedPart>();
        }

        public void ReHighlight()
        {
            foreach (var hPart in _highlightedParts)
            {
                Curve newCurve = GetCurveForHPart(hPart);
                // Each part's stored shape id is replaced by the id of the newly created shape.
                hPart.CreateDirShape(newCurve);
            }
        }

        public IList<CurbCurve> GetCurbCurves()
        {
            return GetCurvesPerHParts().Select(GetCurvePerHParts).ToList();

        }

        private CurbCurve GetCurvePerHParts(Curve cur)
        {
            return new CurbCurve(_hostId, cur);
        }
    }
}
