using System.Linq;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace AlignmentCreator.Extensions;
public static partial class GeneralExtensions
{
    public static IEnumerable<XYZ> GetEnumerator(this Curve curve, double segmentLength)
    {
        if (curve.Length > segmentLength)
        {
            double endParam = curve.GetEndParameter(0);
            double endParam2 = curve.GetEndParameter(1);
            // This splits the parameter range into Length / segmentLength steps. For example, the
            // range 0..1 with Length 10 and segmentLength 2 gives a step of 0.2.
            double step = (endParam2 - endParam) / (curve.Length / segmentLength);
            double i = endParam;
            do
            {
                yield return curve.Evaluate(i, normalized: false);
                i += step;
            }
            while (i < endParam2);

            // The end point is added unless the last evaluated parameter already lies within
            // 0.001 of endParam2.
            if (Math.Abs(i - step - endParam2) > 0.001)
            {
                yield return curve.GetEndPoint(1);
            }
        }
        else
        {
            // A curve no longer than segmentLength gives just its two end points.
            yield return curve.GetEndPoint(0);
            yield return curve.GetEndPoint(1);
        }
    }

    /// <summary>
    /// True when both lists hold the same curves (each curve of one has an equal in the other, by
    /// its midpoint within the comparer's tolerance), in any order.
    /// </summary>
    public static bool Equivalent(this List<Curve> curves, List<Curve> others)
    {
        var comparer = new CurveEqualityComparer();
        return curves.Count == others.Count && curves.All(c => others.Contains(c, comparer));
    }

    /// <summary>The unit vector of the direction, each coordinate rounded to the digits given.</summary>
    public static XYZ Normalized(this XYZ vector, int digits)
    {
        var unit = vector.Normalize();
        return new XYZ(unit.X.Round(digits), unit.Y.Round(digits), unit.Z.Round(digits));
    }

    /// <summary>The Guid an element's UniqueId stands for (the tool's shapes take their Guid's text as UniqueId); Guid.Empty when it is none.</summary>
    public static Guid ToGuid(this string uniqueId)
    {
        return Guid.TryParse(uniqueId, out var guid) ? guid : Guid.Empty;
    }

    /// <summary>The colour as one number, 0xRRGGBB.</summary>
    public static int GetColorCode(this Color color)
    {
        return (color.Red << 16) | (color.Green << 8) | color.Blue;
    }

    /// <summary>
    /// The line from this point to the other, both snapped to steps of the given size (so that
    /// edges drawn from nearly equal points coincide); null when the snapped points are closer
    /// than the document's short-curve tolerance.
    /// </summary>
    public static Curve DrawCurve(this XYZ start, XYZ end, Document doc, double round)
    {
        XYZ Snap(XYZ p) => new XYZ(Math.Round(p.X / round) * round, Math.Round(p.Y / round) * round, Math.Round(p.Z / round) * round);
        var first = Snap(start);
        var second = Snap(end);
        return first.DistanceTo(second) < doc.Application.ShortCurveTolerance ? null : Line.CreateBound(first, second);
    }
}
