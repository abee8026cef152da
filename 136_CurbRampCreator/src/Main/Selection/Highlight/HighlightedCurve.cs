/*
 * Tracks which stretches of one Revit curve are highlighted, storing each stretch as a
 * HighlightedPart bounded by normalized curve parameters. Highlight and CreateCurveBetweenPoints
 * widen a requested range to join parts touching it exactly, build the matching sub-curve, and
 * swap absorbed parts for the merged one in the shared part list. Highlight also deletes absorbed
 * shapes and draws the new one, while CreateCurveBetweenPoints only records the part and returns
 * its curve. GetCurbCurves turns the stored parts into sub-curves tagged with the host id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurbRampCreator.Основное.Бизнес_логика;

namespace CurbRampCreator.Main.Selection.Highlight
{
    public class HighlightedCurve
    {
        /// <summary>
        /// A merged range must be wider than this; narrower or reversed ranges are ignored.
        /// </summary>
        private const double IntersectionTolerance = 1e-10;

        private readonly Curve _curve;
        private IList<HighlightedPart> _highLightedParts;
        private ElementId _hostId;

        public HighlightedCurve(Curve curve, ElementId hostId)
        {
            _curve = curve;
            _highLightedParts = new List<HighlightedPart>();
            _hostId = hostId;
        }

        public Curve Curve => _curve;

        public bool IsAnyPartHighlighted => _highLightedParts.Any();

        public bool IsFullyHighlighted()
        {
            int fullHighlightedPartsCount = _highLightedParts.Count == 1 && _highLightedParts[0].IsFull() ? 1 : 0;
            return fullHighlightedPartsCount == 1;
        }

        public Curve CreateCurveBetweenPoints(double start, double end, bool isOneCurve)
        {
            Curve result = null;

            // Neighbours match only on exact double equality: with a stored part [0, 0.3], a
            // request (0.3, 0.6) becomes [0, 0.6], while (0.30001, 0.6) is not merged.
            double neighbourStart = _highLightedParts.FirstOrDefault(hp => hp.End == start)?.Start ?? start;
            double neighbourEnd = _highLightedParts.FirstOrDefault(hp => hp.Start == end)?.End ?? end;

            // Returns null without touching the part list when the merged range is empty or
            // reversed.
            if (neighbourStart + IntersectionTolerance >= neighbourEnd)
            {
                return result;
            }

            var highLightedPart = new HighlightedPart(neighbourStart, neighbourEnd);

            // With isOneCurve false, a failed first split yields null here, so nothing is
            // recorded.
            var dirShape = CreateSplittedCurve(highLightedPart, isOneCurve);
            if (dirShape == null)
            {
                return result;
            }

            // Parts for which the new part's IsSurround holds are dropped before it is added, so
            // the list keeps the merged part instead of the pieces it covers.
            var insideParts = _highLightedParts.Where(highLightedPart.IsSurround).ToList();
            _highLightedParts = _highLightedParts.Except(insideParts).ToList();
            _highLightedParts.Add(highLightedPart);

            result = dirShape;

            return result;
        }

        public void Highlight(double start, double end)
        {
            double neighbourStart = _highLightedParts.FirstOrDefault(hp => hp.End == start)?.Start ?? start;
            double neighbourEnd = _highLightedParts.FirstOrDefault(hp => hp.Start == end)?.End ?? end;

            if (neighbourStart + IntersectionTolerance >= neighbourEnd)
            {
                return;
            }

            var highLightedPart = new HighlightedPart(neighbourStart, neighbourEnd);

            // Uses the fallback split, so the whole curve stands in if the first split fails.
            var dirShape = CreateSplittedCurve(highLightedPart);
            if (dirShape == null)
            {
                return;
            }

            var insideParts = _highLightedParts.Where(highLightedPart.IsSurround).ToList();
            _highLightedParts = _highLightedParts.Except(insideParts).ToList();
            _highLightedParts.Add(highLightedPart);

            // Absorbed parts lose their shapes only after the list is updated and before the
            // merged part's shape is created.
            foreach (var insidePart in insideParts)
            {
                insidePart.DeleteDirShape();
            }

            highLightedPart.CreateDirShape(dirShape);
        }

        private IList<Curve> GetCurves()
        {
            IList<Curve> curves = _highLightedParts.Select(CreateSplittedCurve).ToList();
            return curves;
        }

        private Curve CreateSplittedCurve(HighlightedPart part)
        {
            return CreateSplittedCurve(part, true);
        }

        private Curve CreateSplittedCurve(HighlightedPart part, bool options)
        {
            Curve curve;
            if (part.IsFull())
            {
                curve = Curve;
            }
            else
            {
                // The true flag makes Evaluate read part.Start and part.End as normalized
                // parameters, 0 at the curve start and 1 at its end.
                XYZ splitPointStart = Curve.Evaluate(part.Start, true);
                XYZ splitPointEnd = Curve.Evaluate(part.End, true);

                curve = null; 
                if (options)
                {
                    curve = CurvesBL.MakeSplit(Curve, splitPointStart, 1) ?? Curve;
                }
                else
                {
                    curve = CurvesBL.MakeSplit(Curve, splitPointStart, 1) ?? null;
                }


                if (curve == null)
                {
                    return null;
                }

                // The second split cuts the result of the first, not the original curve, at the
                // end point.
                curve = CurvesBL.MakeSplit(curve, splitPointEnd, 0);
            }

            return curve;
        }

        public void Unhighlight()
        {
            // Shapes are deleted before the list is reset, because the parts are no longer
            // reachable afterwards.
            foreach (HighlightedPart highlightedCurvePart in _highLightedParts)
            {
                highlightedCurvePart.DeleteDirShape();
            }
            _highLightedParts = new List<HighlightedPart>();
        }

        public void ReHighlight()
        {
            // Rebuilds each stored part's shape from its sub-curve without changing the part list.
            foreach (HighlightedPart highlightedCurvePart in _highLightedParts)
            {
                Curve dirShape = CreateSplittedCurve(highlightedCurvePart);
                highlightedCurvePart.CreateDirShape(dirShape);
            }
        }

        public IList<CurbCurve> GetCurbCurves()
        {
            // Gives one CurbCurve per stored part, each carrying this curve's host id.
            IList<CurbCurve> curves = GetCurves().Select(CreateCurbCurve).ToList();
            return curves;
        }

        private CurbCurve CreateCurbCurve(Curve curve)
        {
            var curbCurve = new CurbCurve(
                _hostId,
                curve);
            return curbCurve;
        }
    }
}
