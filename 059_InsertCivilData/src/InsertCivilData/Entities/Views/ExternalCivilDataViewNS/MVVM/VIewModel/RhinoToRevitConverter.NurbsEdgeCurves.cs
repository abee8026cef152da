/*
 * Turns one Rhino NURBS curve into a lazy sequence of Revit curves, choosing the split by degree
 * and handing each piece to a ToEdgeCurve overload. Degree 1 gives one line per pair of
 * neighbouring control points, and degree 2 gives one trimmed curve per span. Higher degrees first
 * try a C2 polycurve, then split closed curves into segments or halves, and otherwise pass the
 * curve whole. Nothing runs until the result is enumerated, and for degree above 2 the caller's
 * curve has its Domain changed in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public partial class RhinoToRevitConverter
    {
        public IEnumerable<Autodesk.Revit.DB.Curve> ToEdgeCurves(NurbsCurve curve, double factor)
        {
            // The domain is reset to run from 0 to the curve length, then stretched by
            // 1E-06/minDelta when the smallest span gap is tiny; for example, length 10 with
            // minDelta 5E-07 gives factor 2 and a domain of 0 to 20.
            if (curve.Degree > 2)
            {
              var curveLenght=  GetCurveLenght(curve);
              curve.Domain = new Interval(0d, curveLenght);
              var minDelta = MinDelta(GetSpanVector(curve));
              if (minDelta < 1E-06)
              {
                  curve.Domain = new Interval(0d, curveLenght * (1E-06 / minDelta));
              }
            }
            
            if (curve.Degree == 1)
            {
                NurbsCurvePointList points = curve.Points;
                int count = points.Count;
                // With fewer than two control points nothing is yielded.
                if (count > 1)
                {
                    // Line is a struct reused across the loop; each segment's To becomes the next
                    // From, so consecutive Revit lines share endpoints.
                    Line line = default(Line);
                    line.From = points[0].Location;
                    for (int i = 1; i < count; i++)
                    {
                        line.To = points[i].Location;
                        yield return ToEdgeCurve(line, factor);
                        line.From = line.To;
                    }
                }
            }
            else if (curve.Degree == 2)
            {
                // Each span is trimmed to its own NurbsCurve, so a curve with 3 spans yields 3
                // curves.
                for (int spanIndex = 0; spanIndex < curve.SpanCount; spanIndex++)
                {
                    NurbsCurve trim = curve.Trim(curve.SpanDomain(spanIndex)) as NurbsCurve;
                    yield return ToEdgeCurve(trim, factor);
                }
            }
            else
            {
                PolyCurve polyCurve;
                // 1E-05 is the tolerance passed to the C2 polycurve attempt; on success the
                // polycurve's pieces replace the original.
                if (TryGetPolyCurveC2(curve, out polyCurve, 1E-05))
                {
                    foreach (Autodesk.Revit.DB.Curve edgeCurve in ToEdgeCurve(polyCurve, factor))
                        yield return edgeCurve;
                }
                else if (curve.IsClosed)
                {
                    // Closed curves that could not become a C2 polycurve are cut into segments
                    // using the same factor.
                    Curve[] segments = DuplicateSegments(curve, factor);
                    Curve[] curveArray = null;
                    // A single segment is split at the parameter of half its normalized length, so
                    // a closed curve is never yielded whole; a split parameter at or below 0.0001,
                    // or a failed split, throws.
                    if (segments.Length == 1)
                    {
                        double splitParameter = NormalizedLengthParameter(curve, 0.5);
                        bool isSplit;
                        if (splitParameter > 0.0001)
                        {
                            curveArray = curve.Split(splitParameter);
                            isSplit = curveArray != null;
                        }
                        else
                            isSplit = false;
                        if (!isSplit)
                            throw new Exception("");
                        yield return ToEdgeCurve(curveArray[0] as NurbsCurve, factor);
                        yield return ToEdgeCurve(curveArray[1] as NurbsCurve, factor);
                    }
                    else
                    {
                        curveArray = segments;
                        for (int index = 0; index < curveArray.Length; ++index)
                        {
                            Curve segment = curveArray[index];
                            yield return ToEdgeCurve(segment as NurbsCurve, factor);
                        }
                    }
                }
                else
                    yield return ToEdgeCurve(curve, factor);
            }
        }
    }
}
