/*
 * Tracks which stretches of one Revit curve are highlighted, storing them as parts over normalized
 * parameter ranges from 0 to 1. Highlight and CreateCurveBetweenPoints widen a requested range to
 * the parts it touches, build the sub-curve through GetNewCurve, and replace the parts the new one
 * surrounds; only Highlight draws a shape. Unhighlight deletes every part's shape and empties the
 * list, and GetCurbCurves turns each part into a CurbCurve carrying the host id.
 */
namespace CurbRampCreator.Main.Selection.Highlight
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;

    public class HighlightedCurve
    {
        private readonly Curve _curve;
        /// <summary>
        /// Reassigned to a fresh list whenever parts are removed or cleared; a new part is then
        /// added to that fresh list.
        /// </summary>
        private IList<HighlightedPart> _parts;
        private ElementId _hostId;

        public HighlightedCurve(Curve curve, ElementId hostId)
        {
            this._curve = curve;
            this._parts = new List<HighlightedPart>();
            this._hostId = hostId;
        }

        public Curve Curve => this._curve;

        public bool IsAnyPartHighlighted => this._parts.Any();

        public bool IsFullyHighlighted()
        {
            // Needs exactly one part, and that part must report IsFull.
            var result = this._parts.Count == 1 && this._parts[0].IsFull();
            return result;
        }

        public Curve CreateCurveBetweenPoints(double start, double end, bool isOneCurve)
        {
            Curve result = null;

            // Both ends are normalized parameters. An end that lies in an existing part snaps to
            // that part's start or end; with no match the requested value is kept.
            var start_ = this._parts.FirstOrDefault(it => it.Start <= start && it.End >= start)?.Start ?? start;
            var end_ = this._parts.FirstOrDefault(it => it.Start <= end && it.End >= end)?.End ?? end;

            // Rejects empty or reversed ranges within a 1e-10 tolerance, e.g. start 0.5 and end
            // 0.5, returning null with the parts untouched.
            if (!(start_ + 1e-10 < end_))
            {
                return result;
            }

            var part = new HighlightedPart(start_, end_);
            var curve = this.GetNewCurve(part, isOneCurve);
            if (curve == null)
            {
                return result;
            }

            // Surrounded parts are dropped and their shapes deleted; unlike Highlight, no shape is
            // created for the new part, and the curve is only returned.
            var removing = this._parts.Where(part.IsSurround).ToList();
            this._parts = this._parts.Except(removing).ToList();
            this._parts.Add(part);
            foreach (var highlightedPart in removing)
            {
                highlightedPart.DeleteDirShape();
            }

            result = curve;

            return result;
        }

        public void Highlight(double start, double end)
        {
            // Example: with a part [0.2, 0.4], a call with 0.3 and 0.7 snaps to 0.2 and keeps 0.7,
            // giving a new part [0.2, 0.7].
            var start_ = this._parts.FirstOrDefault(it => it.Start <= start && it.End >= start)?.Start ?? start;
            var end_ = this._parts.FirstOrDefault(it => it.Start <= end && it.End >= end)?.End ?? end;

            if (!(start_ + 1e-10 < end_))
            {
                return;
            }

            var part = new HighlightedPart(start_, end_);
            var curve = this.GetNewCurve(part, true);
            if (curve == null)
            {
                return;
            }

            var removing = this._parts.Where(part.IsSurround).ToList();
            this._parts = this._parts.Except(removing).ToList();
            this._parts.Add(part);

            foreach (var highlightedPart in removing)
            {
                highlightedPart.DeleteDirShape();
            }

            // Drawn only after the surrounded parts' shapes are deleted, using the curve computed
            // for the new range.
            part.CreateDirShape(curve);
        }

        private IList<Curve> GetCurvesForHighlighting()
        {
            var result = (from part in this._parts
                         select this.GetCurveForHighlighting(part)).ToList();
            return result;
        }

        private Curve GetCurveForHighlighting(HighlightedPart item)
        {
            var curve = this.GetNewCurve(item, true);
            return curve;
        }

        /// <summary>
        /// Returns the whole curve for a full part; otherwise it splits at the points evaluated at
        /// the part's normalized start, then end.
        /// </summary>
        private Curve GetNewCurve(HighlightedPart item, bool isOneCurve)
        {
            Curve result;

            if (item.IsFull())
            {
                result = this.Curve;
            }
            else
            {
                var point1 = this.Curve.Evaluate(item.Start, true);
                var point2 = this.Curve.Evaluate(item.End, true);

                Curve part1 = null;
                // With isOneCurve, a null from the first split falls back to the whole curve;
                // without it the null propagates, and callers then leave the parts unchanged.
                if (isOneCurve)
                {
                    part1 = CurvesBL.MakeSplit(this.Curve, point1, 1) ?? this.Curve;
                }
                else
                {
                    part1 = CurvesBL.MakeSplit(this.Curve, point1, 1);
                }

                if (part1 == null)
                {
                    result = null;
                }
                else
                {
                    result = CurvesBL.MakeSplit(part1, point2, 0);
                }
            }

            return result;
        }

        public void Unhighlight()
        {
            foreach (var highlightedPart in this._parts)
            {
                highlightedPart.DeleteDirShape();
            }

            this._parts = new List<HighlightedPart>();
        }

        public void ReHighlight()
        {
            foreach (var highlightedPart in this._parts)
            {
                // Each part's curve is recomputed from its stored range before its shape is
                // created.
                var curve = this.GetNewCurve(highlightedPart, true);
                highlightedPart.CreateDirShape(curve);
            }
        }

        public IList<CurbCurve> GetCurbCurves()
        {
            // One CurbCurve per part, in list order, each with this curve's host id.
            var result = (from curve in this.GetCurvesForHighlighting()
                          select this.GetCurbCurve(curve)).ToList();
            return result;
        }

        private CurbCurve GetCurbCurve(Curve curve)
        {
            var result = new CurbCurve(this._hostId, curve);
            return result;
        }
    }
}
