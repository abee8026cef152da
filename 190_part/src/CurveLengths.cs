/*
 * Maps points of a source curve into a profile along a reference curve. Each point becomes
 * (distance along the reference from its start plus an offset, 0, original Z). ConformCurve picks
 * the points and chooses how to measure by the shape of the reference: straight distance,
 * tessellated spline, arc or ellipse. It then rebuilds a spline, an arc or a line from the mapped
 * points. MeasureToArc and MeasureToWrappedCurve return a straight XY distance from the reference
 * start when their partial curve overshoots or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class CurveLengths
{
	/// <summary>
	/// Returns null only when skipDegenerate is set and the first two mapped points coincide. A
	/// point whose arc measurement throws is left out of the result.
	/// </summary>
	public static Curve ConformCurve(Curve source, Curve reference, double offset, bool skipDegenerate)
    {
        List<XYZ> points = new List<XYZ>();
        points.Add(source.GetEndPoint(0));
        points.Add(source.GetEndPoint(1));
        if (source.IsCyclic)
        {
            // A cyclic source gets a third point, its middle tessellation vertex, so that an arc
            // can be rebuilt through three mapped points below.
            points.Add(source.Tessellate()[source.Tessellate().Count / 2]);
        }
        if (source.GetType() == typeof(HermiteSpline))
        {
            // For a Hermite spline the two endpoints are replaced by all of its control points,
            // and each one is mapped in turn.
            points.Clear();
            points = (List<XYZ>)((HermiteSpline)source).ControlPoints;
        }
        List<XYZ> result = new List<XYZ>();
        double distance = 0.0;
        bool valid;
        double lateral = 0.0;
        {
            int index = 0;
            int last = points.Count - 1;
            for (; index <= last; index++)
            {
                if (index <= points.Count - 1)
                {
                    valid = true;
                    // A point that matches the reference start in XY gets distance zero without
                    // being measured.
                    if (GeometryHelpers.XYCompare(GeometryHelpers.ProjectToZeroPlane(reference.GetEndPoint(0)), GeometryHelpers.ProjectToZeroPlane(points[index]), 8))
                    {
                        distance = 0.0;
                    }
                    else
                    {
                        if (!reference.IsCyclic)
                        {
                            if (!GeometryHelpers.WrapCurve(reference).isHermiteSpline())
                            {
                                // Straight reference: the along-distance is the plain distance
                                // from the reference start to the point, both flattened to Z = 0.
                                distance = GeometryHelpers.ProjectToZeroPlane(reference.Tessellate()[0]).DistanceTo(GeometryHelpers.ProjectToZeroPlane(points[index]));
                            }
                            else
                            {
                                // Open Hermite spline references are measured along their
                                // tessellation.
                                distance = MeasureToCurve(points[index], reference);
                            }
                        }
                        else
                        {
                            // Cyclic references other than ellipses are converted to an arc. If
                            // the conversion or the measurement throws, valid stays false and the
                            // point is dropped.
                            if (!GeometryHelpers.WrapCurve(reference).isEllipse())
                            {
                                try
                                {
                                    distance = MeasureToArc(points[index], new iCurve(reference).ToArc());
                                }
                                catch (Exception)
                                {
                                    valid = false;
                                }
                            }
                            else
                            {
                                distance = MeasureToWrappedCurve(points[index], GeometryHelpers.WrapCurve(reference));
                            }
                        }
                    }

                    if (valid)
                    {
                        // Example: a point 4.0 along the reference with an offset of 1.5 becomes X
                        // = 5.5, Y = 0 (lateral never changes), with Z unchanged.
                        distance += offset;
                        result.Add(new XYZ(distance, lateral, points[index].Z));
                    }
                }
            }
        }
        if (source.GetType() == typeof(HermiteSpline))
        {
            // Distinct drops repeated mapped points before the spline is built.
            return HermiteSpline.Create(result.Distinct().ToList(), false);
        }

        // A cyclic source on an open reference becomes an arc through its mapped start, end and
        // middle points. On a cyclic reference it falls through to a line between the two end
        // points.
        if (source.IsCyclic & (reference.IsCyclic == false))
        {
            return Arc.Create(result[0], result[1], result[2]);
        }

        if (skipDegenerate && GeometryHelpers.XYZCompare(result[0], result[1], 3))
        {
            return null;
        }

        return Line.CreateBound(result[0], result[1]);
    }

    /// <summary>
    ///     HermitSpline Reference
    /// </summary>
    public static double MeasureToCurve(XYZ point, Curve curve)
    {
        // The point is flattened to Z = 0 but the tessellation vertices keep their Z, so the
        // nearest-vertex search below uses 3D distances.
        point = GeometryHelpers.ProjectToZeroPlane(point);
        List<XYZ> tessellated = (List<XYZ>)curve.Tessellate();
        int nearestIndex = -1;
        // Because the search starts at the curve length, a vertex farther away than that is never
        // taken as nearest.
        double nearestDistance = curve.Length;
        {
            for (int index = 1; index <= tessellated.Count - 1; index++)
            {
                // A vertex that matches the point in XY ends the search, and the result is the
                // length of a spline through vertices 0..index.
                if (GeometryHelpers.XYCompare(tessellated[index], point, 3))
                {
                    XYZ[] head = new XYZ[index + 1];
                    tessellated.CopyTo(0, head, 0, index + 1);
                    return HermiteSpline.Create(head.ToList(), false).Length;
                }

                double distance = tessellated[index].DistanceTo(point);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestIndex = index;
                }
            }
        }
        if (GeometryHelpers.XYCompare(curve.GetEndPoint(0), point, 3))
        {
            return 0.0;
        }

        // Example with nearest vertex 3: if vertex 2 is closer to the point than vertex 4, the
        // spline runs v0, v1, v2, point, so the point takes the place of vertex 3. Otherwise it
        // runs v0..v3 and then the point. A nearest vertex that is the last one always takes the
        // first form.
        if (nearestIndex == (0) || nearestIndex == (tessellated.Count - 1) || point.DistanceTo(tessellated[nearestIndex - 1]) < point.DistanceTo(tessellated[nearestIndex + 1]))
        {
            XYZ[] before = new XYZ[nearestIndex + 1];
            tessellated.CopyTo(0, before, 0, nearestIndex);
            before[nearestIndex] = point;
            return HermiteSpline.Create(before.ToList(), false).Length;
        }

        XYZ[] after = new XYZ[(nearestIndex + 1) + 1];
        tessellated.CopyTo(0, after, 0, nearestIndex + 1);
        after[nearestIndex + 1] = point;
        return HermiteSpline.Create(after.ToList(), false).Length;
    }

    /// <summary>
    ///     Arc Reference
    /// </summary>
    public static double MeasureToArc(XYZ point, Arc arc)
    {
        // A point at the arc's end gets the full arc length.
        if (GeometryHelpers.XYCompare(point, arc.GetEndPoint(1), 3))
        {
            return arc.Length;
        }

        // When the point equals the second tessellation vertex or the start, the straight distance
        // from the start is returned instead of a partial arc.
        if (GeometryHelpers.ProjectToZeroPlane(point).DistanceTo(GeometryHelpers.ProjectToZeroPlane(arc.Tessellate()[1])) < 0.000001)
        {
            return arc.Tessellate()[0].DistanceTo(GeometryHelpers.ProjectToZeroPlane(point));
        }

        if (GeometryHelpers.ProjectToZeroPlane(point).DistanceTo(GeometryHelpers.ProjectToZeroPlane(arc.Tessellate()[0])) < 0.00001)
        {
            return GeometryHelpers.ProjectToZeroPlane(arc.Tessellate()[0]).DistanceTo(GeometryHelpers.ProjectToZeroPlane(point));
        }

        // The partial arc runs from the flattened start to the flattened point and passes through
        // the second tessellation vertex.
        Curve partial = Arc.Create(GeometryHelpers.ProjectToZeroPlane(arc.Tessellate()[0]), GeometryHelpers.ProjectToZeroPlane(point), arc.Tessellate()[1]);
        // Compared at 8 decimal places, a partial arc longer than the whole reference falls back
        // to the straight XY distance.
        if (Math.Round(partial.Length, 8) > Math.Round(arc.Length, 8))
        {
            return GeometryHelpers.ProjectToZeroPlane(arc.Tessellate()[0]).DistanceTo(GeometryHelpers.ProjectToZeroPlane(point));
        }

        return partial.Length;
    }


    /// <summary>
    ///     Ellipse
    /// </summary>
    public static double MeasureToWrappedCurve(XYZ point, iCurve curve)
    {
        try
        {
            Curve partial;
            if (curve.isEllipse())
            {
                // An ellipse is cut from its start to the point through iCurve. Other curves get
                // an arc from the start to the point that passes through the second tessellation
                // vertex.
                curve.ToEllipse();
                partial = new iCurve(curve.StartPoint(), point, curve).C;
            }
            else
            {
                partial = Arc.Create(curve.Tessellate()[0], point, curve.Tessellate()[1]);
            }

            return partial.Length;
        }
        catch (Exception)
        {
            // Any failure returns the straight XY distance from the curve start.
            return GeometryHelpers.ProjectToZeroPlane(curve.Tessellate()[0]).DistanceTo(GeometryHelpers.ProjectToZeroPlane(point));
        }
    }
}
