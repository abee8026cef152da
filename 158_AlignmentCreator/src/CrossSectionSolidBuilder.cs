/*
 * Builds Revit geometry for one stretch of an alignment that runs between two cross-section
 * profiles. BuildStationProfiles places the start and end profiles at the two ends of a straight
 * axis as long as the path. It pairs points at equal fractions of each profile's perimeter into
 * ruling lines, then has LoftContext.AddStationProfile build a profile for every requested station
 * in parallel. CreateSolids walks the sorted profiles in neighbouring pairs: ordinary pairs are
 * lofted into solids with their boundary edges, and a duplicated pair at the same station becomes
 * triangular transition faces through BuildTessellatedGeometry. ProjectParameters and
 * BuildSectionBoundary convert between plan points and normalized positions along a path or an
 * alignment trajectory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.Curves;

internal sealed partial class CrossSectionSolidBuilder
{
    private AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment _alignment;
    private bool _flag = false;

    public CrossSectionSolidBuilder(AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment alignment, bool flag = false)
    {
        this._alignment = alignment;
        this._flag = flag;
    }

    /// <summary>
    /// Returns the station profiles sorted by station. Every field of the LoftContext is filled
    /// before the parallel step, because AddStationProfile reads them all concurrently and must not
    /// see a half-built context.
    /// </summary>
    public List<AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile> BuildStationProfiles(CurveLoop path, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossProfile startProfile, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossProfile endProfile, List<double> parameters)
    {
        LoftContext context = new LoftContext();
        context.Owner = this;
        context.Path = path;
        // Both profiles are reduced to straight segments, so EvaluateLinear and the segment
        // lengths below work on polylines and the two loops can be sampled by the same perimeter
        // fractions.
        CurveLoop startLoop = startProfile.ProfileLoop.TessellateOnLines();
        CurveLoop endLoop = endProfile.ProfileLoop.TessellateOnLines();
        context.Path = context.Path.TessellateOnLines();
        // The axis runs from the origin along +Y and is as long as the tessellated path. The start
        // loop stays at the origin (a translation by the axis start point, which is zero) and the
        // end loop is moved to the far end of the axis.
        context.Axis = Line.CreateBound(XYZ.Zero, XYZ.BasisY * context.Path.GetExactLength());
        startLoop = CurveLoop.CreateViaTransform(startLoop, Transform.CreateTranslation(context.Axis.GetEndPoint(0)));
        endLoop = CurveLoop.CreateViaTransform(endLoop, Transform.CreateTranslation(context.Axis.GetEndPoint(1)));
        // The shortest segment in either loop sets the sampling density: every breakpoint interval
        // is cut into pieces no longer than this along the longer loop, so small features of both
        // profiles get samples.
        double minLength = new[]
        {
            startLoop,
            endLoop
        }.SelectMany(loop => loop).Min(curve => curve.Length);
        // Merges the vertex fractions of both loops, so each vertex of either profile becomes a
        // sample position. The rounding to 9 digits in ComputeNormalizedLengths lets shared
        // fractions such as 0.5 collapse into one breakpoint.
        List<double> breakpoints = ComputeNormalizedLengths(startLoop).Union(ComputeNormalizedLengths(endLoop)).Distinct().OrderBy(value => value).ToList();
        List<double> samples = new List<double>();
        for (int i = 0; i < breakpoints.Count - 1; i++)
        {
            double from = breakpoints[i];
            double to = breakpoints[i + 1];
            double startSpan = (to - from) * startLoop.GetExactLength();
            double endSpan = (to - from) * endLoop.GetExactLength();
            double span = Math.Max(startSpan, endSpan);
            // Example: loop lengths 10 and 20, breakpoints 0 and 0.5, shortest segment 2.
            // startSpan is 5 and endSpan is 10, so span is 10, and 10 / 2 = 5 gives 5 steps. The
            // 1E-06 stops a span of 5.0000001 from rounding up to 6, and Max keeps at least one
            // step.
            int steps = Math.Max(1, (int)Math.Ceiling(span / minLength - 1E-06));
            for (int j = 0; j < steps; j++)
            {
                // Samples from the example are 0, 0.1, 0.2, 0.3 and 0.4. Each interval contributes
                // its own start but not its end, which is the next interval's start.
                double item = from + (to - from) * j / steps;
                samples.Add(item);
            }
        }
        // Adds the closing fraction, because the loop above never emits the last breakpoint.
        samples.Add(1.0);
        context.Lines = new List<Line>();
        foreach (double x in samples)
        {
            int segmentIndex;
            // The same fraction x is evaluated on both loops, so the start and end points of one
            // ruling line lie at matching positions along the two perimeters.
            XYZ startPoint = startLoop.EvaluateLinear(x, out segmentIndex);
            XYZ endPoint = endLoop.EvaluateLinear(x, out segmentIndex);
            XYZ direction = endPoint.Subtract(startPoint);
            // Where both profiles give the same point, the ruling line has no direction and is
            // skipped. Lines can therefore hold fewer entries than samples.
            if (direction.GetLength() < 1E-09)
            {
                continue;
            }

            context.Lines.Add(Line.CreateUnbound(startPoint, direction.Normalize()));
        }

        context.Profiles = new ConcurrentBag<AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile>();
        // AddStationProfile runs concurrently for each parameter and adds its results to the
        // ConcurrentBag. The bag keeps no order, which is why the result is sorted afterwards.
        Parallel.ForEach(parameters, new Action<double>(context.AddStationProfile));
        // Sorting by IsDuplicated after Station puts the non-duplicated profile before the
        // duplicated one at equal stations. CreateSolids relies on this when it tests
        // next.IsDuplicated.
        return (from profile in context.Profiles
                orderby profile.Station, profile.IsDuplicated
                select profile).ToList();
    }

    /// <summary>
    /// Returns the normalized positions along the path (0 to 1) of the path locations nearest to
    /// the point in plan, at most two of them, with no zeros and no duplicates, in ascending order.
    /// Any exception, including one from an empty tessellation where Enumerable.Range gets a
    /// negative count, gives an empty list.
    /// </summary>
    public List<double> ProjectParameters(CurveLoop path, XYZ point)
    {
        point = point.Flat(0.0);
        try
        {
            // Works in plan: the path is flattened to Z = 0 and near-coincident points are merged,
            // so the projection ignores elevation.
            List<XYZ> points = path.SelectMany(curve => curve.Tessellate()).Select(p => p.Flat(0.0)).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
            List<Line> lines = Enumerable.Range(0, points.Count - 1).Select(i => Line.CreateBound(points[i], points[i + 1])).ToList();
            var projections = new List<ValueTuple<double, XYZ>>();
            foreach (Line line in lines)
            {
                IntersectionResult intersectionResult = line.Project(point);
                if (intersectionResult != null)
                {
                    projections.Add(new ValueTuple<double, XYZ>(intersectionResult.Distance, intersectionResult.XYZPoint));
                }
            }

            // Keeps the two nearest segment projections. A point near a vertex can project onto
            // two segments, and the shared value is merged by Distinct at the end.
            projections = projections.OrderBy(t => t.Item1).Take(2).ToList();
            var hits = new List<ValueTuple<Curve, XYZ>>();
            var curves = path.ToList<Curve>();
            foreach (ValueTuple<double, XYZ> projection in projections)
            {
                foreach (Curve curve in curves)
                {
                    // A vertical line through the plan projection, starting at the extreme low
                    // elevation, is intersected with the 3D path curves to find the curve lying
                    // over that plan point.
                    Line vertical = Line.CreateUnbound(projection.Item2.Flat(GeometrySettings.ExtremeMinElevation), XYZ.BasisZ);
                    SetComparisonResult setComparisonResult = CurveIntersectionExtensions.Intersect(vertical, curve, out IntersectionResultArray intersections);
                    bool overlaps = setComparisonResult.Equals(SetComparisonResult.Overlap);
                    // The code treats an Overlap result as a hit and takes the first intersection
                    // point. Only the first matching curve in loop order is used for each
                    // projection.
                    if (overlaps)
                    {
                        hits.Add(new ValueTuple<Curve, XYZ>(curve, intersections[0].XYZPoint));
                        break;
                    }
                }
            }

            List<double> result = new List<double>();
            foreach (ValueTuple<Curve, XYZ> hit in hits)
            {
                int index = curves.IndexOf(hit.Item1);
                // Distance along the path is the summed length of all curves before the hit curve
                // plus the distance within it. Example: curve lengths 4 and 6 (total 10) and a hit
                // halfway along the second curve give 4 + 3 = 7, so the result is 0.7.
                double length = curves.GetRange(0, index).Sum(curve => curve.Length);
                double parameter = hit.Item1.ComputeNormalizedParameter(hit.Item1.Project(hit.Item2).Parameter) * hit.Item1.Length;
                length += parameter;
                double normalized = length / path.GetExactLength();
                result.Add(normalized);
            }

            // A value of exactly 0 (the path start) is dropped.
            return (from value in result.Where(value => value > 0.0).Distinct<double>()
                    orderby value
                    select value).ToList<double>();
        }
        catch
        {
        }

        return new List<double>();
    }

    /// <summary>
    /// Returns an open polyline along the alignment trajectory between the two sections, or null
    /// when fewer than two distinct points remain. The sections may be passed in either order
    /// because they are swapped into ascending parameter order first.
    /// </summary>
    public CurveLoop BuildSectionBoundary(AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment alignment, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection startSection, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection endSection)
    {
        if (startSection.NormalizedParameter > endSection.NormalizedParameter)
        {
            AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection crossSection = endSection;
            endSection = startSection;
            startSection = crossSection;
        }

        // Joins the presentation curves of all trajectory curves into loops. The loop with the
        // most curves is taken as the trajectory and tessellated into candidate vertices.
        var curves = alignment.Structure.TrajectoryCurves.SelectMany(trajectoryCurve => trajectoryCurve.PresentationCurves).ToList<Curve>();
        IEnumerable<CurveLoop> loops = CurveFunctions.CreateCurveLoops(curves, false, GeometrySettings.ShortCurveTolerance);
        List<XYZ> trajectoryPoints = loops.OrderByDescending(loop => loop.Count<Curve>()).FirstOrDefault<CurveLoop>().SelectMany(curve => curve.Tessellate()).DistinctXYZ(9).DistinctXY(3);
        XYZ startPoint = alignment != null ? alignment.Structure?.GetPointByNormalizatedParameter(startSection.NormalizedParameter, out AlignmentCreator.Common.Modes.EditMode.Data.Trajectory.TrajectoryCurve startCurve) : null;
        XYZ endPoint = alignment != null ? alignment.Structure?.GetPointByNormalizatedParameter(endSection.NormalizedParameter, out AlignmentCreator.Common.Modes.EditMode.Data.Trajectory.TrajectoryCurve endCurve) : null;
        var stations = new List<ValueTuple<double, XYZ>>();
        foreach (XYZ pointOnAlignment in trajectoryPoints)
        {
            double normalizedParameterByTrajectory = alignment.Structure.GetNormalizedParameterByTrajectory(pointOnAlignment);
            // Keeps trajectory vertices whose parameter lies within the section range, ends
            // included. Comparing at 6 decimals stops a vertex exactly at a section from being
            // lost to floating-point noise.
            bool inRange = Math.Round(startSection.NormalizedParameter, 6) <= Math.Round(normalizedParameterByTrajectory, 6) && Math.Round(normalizedParameterByTrajectory, 6) <= Math.Round(endSection.NormalizedParameter, 6);
            if (inRange)
            {
                stations.Add(new ValueTuple<double, XYZ>(normalizedParameterByTrajectory, pointOnAlignment));
            }
        }

        // The exact section points are added as the polyline ends. Because they are sorted with
        // the vertices by parameter, they come first and last.
        stations.Add(new ValueTuple<double, XYZ>(startSection.NormalizedParameter, startPoint));
        stations.Add(new ValueTuple<double, XYZ>(endSection.NormalizedParameter, endPoint));
        // Entries without a point are dropped before de-duplication, so a null start or end point
        // simply shortens the polyline.
        List<XYZ> points = stations.OrderBy(t => t.Item1).Where(t => t.Item2 != null).Select(t => t.Item2).DistinctXY(9).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
        CurveLoop result;
        if (points.Count < 2)
        {
            result = null;
        }
        else
        {
            // Consecutive points become line segments, which are simplified and joined into one
            // loop without closing it.
            List<Curve> segments = CurveFunctions.Simplify(Enumerable.Range(0, points.Count - 1).Select(i => (Curve)Line.CreateBound(points[i], points[i + 1])));
            result = CurveFunctions.CreateCurveLoops(segments, false, null).FirstOrDefault<CurveLoop>();
        }

        return result;
    }

    /// <summary>
    /// Builds the solids and edge curves for all stations, then appends any transition geometry and
    /// removes nulls. hasTransitions is true when any duplicated pair produced transition geometry
    /// or failed to. An empty profile list returns an empty list with both flags false.
    /// </summary>
    public List<GeometryObject> CreateSolids(AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment alignment, CurveLoop path, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossProfile startProfile, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossProfile endProfile, List<double> parameters, out bool hasTransitions, out bool otherFlag)
    {
        hasTransitions = false;
        otherFlag = false;
        var profiles = this.BuildStationProfiles(path, startProfile, endProfile, parameters);
        if (!CollectionUtilities.AnyItems(profiles))
        {
            return new List<GeometryObject>();
        }

        Autodesk.Revit.DB.Material material = null;
        SolidOptions options = new SolidOptions((material != null && material.IsValidObject) ? material.Id : ElementId.InvalidElementId, ElementId.InvalidElementId);
        ConcurrentBag<GeometryObject> transitionGeometry = new ConcurrentBag<GeometryObject>();
        ConcurrentBag<GeometryObject> solids = new ConcurrentBag<GeometryObject>();
        int failedFlag = 0;
        // Each iteration lofts one pair of neighbouring profiles, idx and idx + 1. That is why the
        // range stops at Count - 1.
        for (int idx = 0; idx < profiles.Count - 1; idx++)
        {
            AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile current = profiles[idx];
            AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile next = profiles[idx + 1];
            // Pairs where either profile is missing or empty are skipped, and nothing is built
            // between them.
            if (current?.Profile?.Any<Curve>() == true && next?.Profile?.Any<Curve>() == true)
            {
                // A pair counts as a transition only when both stations match to 9 decimals and
                // the second profile is the duplicated one. This is the order produced by the sort
                // in BuildStationProfiles.
                bool isDuplicate = Math.Round(current.Station, 9).Equals(Math.Round(next.Station, 9)) && next.IsDuplicated;
                if (isDuplicate)
                {
                    bool failed;
                    List<GeometryObject> transition = this.BuildTransitionGeometry(current, next, out failed);
                    if (failed)
                    {
                        // Any failed pair sets the flag to 1, and it never goes back to 0.
                        Interlocked.CompareExchange(ref failedFlag, 1, 0);
                    }

                    foreach (GeometryObject geometryObject in transition)
                    {
                        transitionGeometry.Add(geometryObject);
                    }
                }
                else
                {
                    double startDistance = current.Profile.First<Curve>().GetEndPoint(0).Flat(0.0).DistanceTo(next.Profile.First<Curve>().GetEndPoint(0).Flat(0.0));
                    double endDistance = current.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0).DistanceTo(next.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0));
                    // A loft is attempted only when both the first and last profile points move at
                    // least ShortCurveTolerance in plan between the stations. A pair that touches
                    // in plan at either edge is left without a solid.
                    bool isLong = startDistance >= GeometrySettings.ShortCurveTolerance && endDistance >= GeometrySettings.ShortCurveTolerance;
                    if (isLong)
                    {
                        try
                        {
                            List<CurveLoop> loops = new List<CurveLoop>
                            {
                                current.Profile,
                                next.Profile
                            };
                            Solid solid = GeometryCreationUtilities.CreateLoftGeometry(loops, options);
                            if (solid != null)
                            {
                                solids.Add(solid);
                                // Each pair's side edges are added. The first pair also adds its
                                // opening profile and the last pair (idx equal to Count - 2) adds
                                // its closing one, so interior profiles are not drawn twice.
                                IEnumerable<Curve> edges = this.GetLoftEdges(loops, solid, idx == 0, idx == profiles.Count - 2);
                                foreach (Curve edge in edges)
                                {
                                    solids.Add(edge);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        hasTransitions = Convert.ToBoolean(failedFlag);
        // ConcurrentBag does not promise an order, so callers should not depend on how solids and
        // edges are ordered within the result.
        List<GeometryObject> result = solids.ToList<GeometryObject>();
        if (transitionGeometry.Any<GeometryObject>())
        {
            hasTransitions = true;
            foreach (GeometryObject geometryObject in transitionGeometry)
            {
                result.Add(geometryObject);
            }
        }

        return result.Where(geometryObject => geometryObject != null).ToList<GeometryObject>();
    }

    /// <summary>
    /// Returns the solid edges whose two endpoints are both open ends of a profile (first curve
    /// start or last curve end), plus the first or last profile curves when requested. An exception
    /// returns whatever was collected up to that point.
    /// </summary>
    private List<Curve> GetLoftEdges(IList<CurveLoop> loops, Solid solid, bool includeFirst, bool includeLast)
    {
        List<Curve> result = new List<Curve>();
        try
        {
            List<XYZ> endpoints = new List<XYZ>();
            foreach (CurveLoop curveLoop in loops)
            {
                endpoints.Add(curveLoop.First<Curve>().GetEndPoint(0));
                endpoints.Add(curveLoop.Last<Curve>().GetEndPoint(1));
            }

            List<Curve> uniqueCurves = CurveFunctions.FindUniqueCurves(loops.SelectMany(loop => loop), solid.Edges.Cast<Edge>().Select(edge => edge.AsCurve()));
            foreach (Curve edge in uniqueCurves)
            {
                XYZ start = edge.GetEndPoint(0);
                XYZ end = edge.GetEndPoint(1);
                // The nested Any is true only when the start matches some profile end and the end
                // also matches one. This keeps the longitudinal edges linking profile ends and
                // drops edges that run along the faces.
                bool connects = endpoints.Any((XYZ p) => p.IsAlmostEqualTo(start) && endpoints.Any((XYZ p2) => p2.IsAlmostEqualTo(end)));
                if (connects)
                {
                    result.Add(edge);
                }
            }

            if (includeFirst)
            {
                result.AddRange(loops.First<CurveLoop>());
            }

            if (includeLast)
            {
                result.AddRange(loops.Last<CurveLoop>());
            }
        }
        catch (Exception)
        {
        }

        return result;
    }

    /// <summary>
    /// Builds closing faces and edge lines between two profiles at the same station that share
    /// either their first or last point in plan. It returns an empty list without failure when
    /// either corner profile is empty.
    /// </summary>
    private List<GeometryObject> BuildTransitionGeometry(AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile a, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile b, out bool failed)
    {
        failed = false;
        if (a.CornerProfile?.Any<Curve>() != true || b.CornerProfile?.Any<Curve>() != true)
        {
            return new List<GeometryObject>();
        }

        List<GeometryObject> result;
        try
        {
            bool? startMatches = null;
            // Decides which side the two profiles share: startMatches is true when their first
            // points coincide in plan, false when their last points do, and null when neither
            // does.
            bool startEqual = a.Profile.First<Curve>().GetEndPoint(0).Flat(0.0).IsAlmostEqualTo(b.Profile.First<Curve>().GetEndPoint(0).Flat(0.0));
            if (startEqual)
            {
                startMatches = true;
            }
            else
            {
                bool endEqual = a.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0).IsAlmostEqualTo(b.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0));
                if (endEqual)
                {
                    startMatches = false;
                }
            }

            if (startMatches == null)
            {
                failed = true;
                return new List<GeometryObject>();
            }

            double heightDifference = startMatches.Value ? (a.Profile.First<Curve>().GetEndPoint(0).Z - b.Profile.First<Curve>().GetEndPoint(0).Z) : (a.Profile.Last<Curve>().GetEndPoint(1).Z - b.Profile.Last<Curve>().GetEndPoint(1).Z);
            // The shared point must also match in height. A step of ShortCurveTolerance or more is
            // reported as a failure instead of being bridged.
            if (Math.Abs(heightDifference) >= GeometrySettings.ShortCurveTolerance)
            {
                failed = true;
                return new List<GeometryObject>();
            }

            List<GeometryObject> geometry = new List<GeometryObject>();
            List<List<XYZ>> faces = new List<List<XYZ>>();
            // The last points are shared here, so the faces are built on the start side from each
            // profile's first point and its corner profile's first point. The else branch mirrors
            // this with the last points.
            if (!startMatches.Value)
            {
                faces.Add(new List<XYZ>
                {
                    a.Profile.First<Curve>().GetEndPoint(0),
                    a.CornerProfile.First<Curve>().GetEndPoint(0),
                    a.Profile.Last<Curve>().GetEndPoint(1)
                }.DistinctByDistance(GeometrySettings.ShortCurveTolerance));
                faces.Add(new List<XYZ>
                {
                    b.CornerProfile.First<Curve>().GetEndPoint(0),
                    b.Profile.First<Curve>().GetEndPoint(0),
                    b.Profile.Last<Curve>().GetEndPoint(1)
                }.DistinctByDistance(GeometrySettings.ShortCurveTolerance));
                List<XYZ> sideFace = new List<XYZ>
                {
                    a.Profile.Last<Curve>().GetEndPoint(1),
                    a.CornerProfile.First<Curve>().GetEndPoint(0),
                    b.CornerProfile.First<Curve>().GetEndPoint(0)
                }.DistinctByDistance(GeometrySettings.ShortCurveTolerance);
                faces.Add(sideFace);
                // Plan lines from each profile's start point toward its corner point. Where they
                // meet, a vertical line through that meeting point is cut by the side face's plane
                // to give an apex, and a fourth face closes the gap between the two corner points.
                Line lineA = Line.CreateUnbound(a.Profile.First<Curve>().GetEndPoint(0).Flat(0.0), a.CornerProfile.First<Curve>().GetEndPoint(0).Flat(0.0).Subtract(a.Profile.First<Curve>().GetEndPoint(0).Flat(0.0)).Normalize());
                Line lineB = Line.CreateUnbound(b.Profile.First<Curve>().GetEndPoint(0).Flat(0.0), b.CornerProfile.First<Curve>().GetEndPoint(0).Flat(0.0).Subtract(b.Profile.First<Curve>().GetEndPoint(0).Flat(0.0)).Normalize());
                SetComparisonResult setComparisonResult = CurveIntersectionExtensions.Intersect(lineA, lineB, out IntersectionResultArray intersections);
                if (!setComparisonResult.Equals(SetComparisonResult.Disjoint))
                {
                    // The side face's normal comes from its first three points. A face that
                    // DistinctByDistance shrank below three points makes this indexing throw, and
                    // the whole transition then becomes empty.
                    XYZ normal = sideFace[1].Subtract(sideFace[0]).CrossProduct(sideFace[2].Subtract(sideFace[0])).Normalize();
                    XYZ apex = AlignmentCreator.GeometryHelpers.LinePlaneIntersection(intersections[0].XYZPoint, XYZ.BasisZ, normal, sideFace[0]);
                    if (apex != null)
                    {
                        faces.Add(new List<XYZ>
                        {
                            apex,
                            a.CornerProfile.First<Curve>().GetEndPoint(0),
                            b.CornerProfile.First<Curve>().GetEndPoint(0)
                        }.DistinctByDistance(GeometrySettings.ShortCurveTolerance));
                    }
                }
            }
            else
            {
                faces.Add(new List<XYZ>
                {
                    a.Profile.Last<Curve>().GetEndPoint(0),
                    a.Profile.Last<Curve>().GetEndPoint(1),
                    a.CornerProfile.Last<Curve>().GetEndPoint(1)
                }.DistinctByDistance(GeometrySettings.ShortCurveTolerance));
                faces.Add(new List<XYZ>
                {
                    b.Profile.First<Curve>().GetEndPoint(0),
                    b.Profile.Last<Curve>().GetEndPoint(1),
                    b.CornerProfile.Last<Curve>().GetEndPoint(1)
                }.DistinctByDistance(GeometrySettings.ShortCurveTolerance));
                List<XYZ> sideFace = new List<XYZ>
                {
                    a.Profile.First<Curve>().GetEndPoint(0),
                    a.CornerProfile.Last<Curve>().GetEndPoint(1),
                    b.CornerProfile.Last<Curve>().GetEndPoint(1)
                }.DistinctByDistance(GeometrySettings.ShortCurveTolerance);
                faces.Add(sideFace);
                Line lineA = Line.CreateUnbound(a.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0), a.CornerProfile.Last<Curve>().GetEndPoint(1).Flat(0.0).Subtract(a.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0)).Normalize());
                Line lineB = Line.CreateUnbound(b.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0), b.CornerProfile.Last<Curve>().GetEndPoint(1).Flat(0.0).Subtract(b.Profile.Last<Curve>().GetEndPoint(1).Flat(0.0)).Normalize());
                SetComparisonResult setComparisonResult = CurveIntersectionExtensions.Intersect(lineA, lineB, out IntersectionResultArray intersections);
                if (!setComparisonResult.Equals(SetComparisonResult.Disjoint))
                {
                    XYZ normal = sideFace[1].Subtract(sideFace[0]).CrossProduct(sideFace[2].Subtract(sideFace[0])).Normalize();
                    XYZ apex = AlignmentCreator.GeometryHelpers.LinePlaneIntersection(intersections[0].XYZPoint, XYZ.BasisZ, normal, sideFace[0]);
                    if (apex != null)
                    {
                        faces.Add(new List<XYZ>
                        {
                            apex,
                            a.CornerProfile.Last<Curve>().GetEndPoint(1),
                            b.CornerProfile.Last<Curve>().GetEndPoint(1)
                        }.DistinctByDistance(GeometrySettings.ShortCurveTolerance));
                    }
                }
            }

            // Faces left empty after merging are removed, so the indices below refer to the
            // surviving faces.
            faces = faces.Where((List<XYZ> face) => CollectionUtilities.AnyItems(face)).ToList<List<XYZ>>();
            int index = 0;
            while (index < faces.Count)
            {
                // The offset picks which pair of points in the first two faces forms the edge
                // line. On the start-matching side, the points that join profile and corner sit at
                // positions 1 and 2, not 0 and 1.
                int offset = startMatches.Value ? 1 : 0;
                XYZ start = null;
                XYZ end = null;
                XYZ closingStart = null;
                XYZ closingEnd = null;
                if (index.Equals(0))
                {
                    start = faces[index][offset];
                    end = faces[index][1 + offset];
                }
                else if (index.Equals(1))
                {
                    start = faces[index][offset];
                    end = faces[index][1 + offset];
                }
                else if (index.Equals(faces.Count - 1))
                {
                    start = faces[index][0];
                    end = faces[index][1];
                    closingStart = faces[index][2];
                    closingEnd = faces[index][0];
                }

                // Edges shorter than ShortCurveTolerance are dropped, so collapsed triangles add
                // no near-zero lines.
                if (start != null && end != null && start.DistanceTo(end) >= GeometrySettings.ShortCurveTolerance)
                {
                    geometry.Add(Line.CreateBound(start, end));
                }

                if (closingStart != null && closingEnd != null && closingStart.DistanceTo(closingEnd) >= GeometrySettings.ShortCurveTolerance)
                {
                    geometry.Add(Line.CreateBound(closingStart, closingEnd));
                }

                index++;
            }

            // The triangles are also sent to the tessellated builder, so the result holds both the
            // edge lines and the built face geometry.
            IEnumerable<GeometryObject> collection = this.BuildTessellatedGeometry(faces);
            geometry.AddRange(collection);
            result = geometry;
        }
        catch (Exception)
        {
            result = new List<GeometryObject>();
        }

        return result;
    }

    /// <summary>
    /// Builds the faces as one connected face set and returns the built objects. An empty face
    /// list, a build with outcome Nothing, or an exception returns an empty or partial list.
    /// </summary>
    private List<GeometryObject> BuildTessellatedGeometry(List<List<XYZ>> faces)
    {
        List<GeometryObject> list = new List<GeometryObject>();
        if (!CollectionUtilities.AnyItems(faces))
        {
            return list;
        }

        try
        {
            // The target is a solid, and the Salvage fallback lets the builder return whatever
            // geometry it could build instead of nothing when a closed solid can't be formed.
            TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder
            {
                Fallback = TessellatedShapeBuilderFallback.Salvage,
                Target = TessellatedShapeBuilderTarget.Solid
            };
            tessellatedShapeBuilder.OpenConnectedFaceSet(true);
            foreach (List<XYZ> facePoints in faces)
            {
                TessellatedFace face = new TessellatedFace(facePoints, ElementId.InvalidElementId);
                tessellatedShapeBuilder.AddFace(face);
            }

            tessellatedShapeBuilder.CloseConnectedFaceSet();
            tessellatedShapeBuilder.Build();
            TessellatedShapeBuilderResult buildResult = tessellatedShapeBuilder.GetBuildResult();
            if (!buildResult.Outcome.Equals(TessellatedShapeBuilderOutcome.Nothing))
            {
                foreach (GeometryObject item in buildResult.GetGeometricalObjects())
                {
                    list.Add(item);
                }
            }
        }
        catch (Exception)
        {
        }

        return list;
    }

    /// <summary>
    /// Gathers the vertex lists produced by FaceCollector.CollectFaces for each geometry object,
    /// run in parallel. The lists come back in no set order, and an empty input returns an empty
    /// list.
    /// </summary>
    public static List<List<XYZ>> CollectFaceVertices(IList<GeometryObject> geometryObjects)
    {
        FaceCollector collector = new FaceCollector();
        if (!geometryObjects.Any<GeometryObject>())
        {
            return new List<List<XYZ>>();
        }

        // The bag must exist before the parallel call, because every CollectFaces call adds to
        // this shared field.
        collector.Faces = new ConcurrentBag<List<XYZ>>();
        Parallel.ForEach(geometryObjects, new Action<GeometryObject>(collector.CollectFaces));
        return collector.Faces.ToList();
    }

    /// <summary>
    /// Returns the cumulative fraction of the loop length at each vertex, from 0 to 1. Example:
    /// segment lengths 2, 3 and 5 give 0, 0.2, 0.5 and 1. A loop with zero or one curve gives just
    /// 0 and 1.
    /// </summary>
    internal static List<double> ComputeNormalizedLengths(CurveLoop loop)
    {
        List<Curve> curves = loop.ToList<Curve>();
        double exactLength = loop.GetExactLength();
        double length = 0.0;
        List<double> result = new List<double>
        {
            0.0
        };

        int i = 0;
        // Stops before the last curve: the final entry is the fixed 1.0 added below, not a summed
        // value that rounding could leave slightly off.
        while (i < curves.Count - 1)
        {
            length += curves[i].Length;
            double item = Math.Round(length / exactLength, 9);
            result.Add(item);
            i++;
        }

        result.Add(1.0);
        return result;
    }

    private sealed partial class FaceCollector
    {
        /// <summary>
        /// Filled concurrently by CollectFaces, which is why a ConcurrentBag is used.
        /// </summary>
        public ConcurrentBag<List<XYZ>> Faces;
    }

    private sealed partial class LoftContext
    {
        public Line Axis;
        public CrossSectionSolidBuilder Owner;
        /// <summary>
        /// Ruling lines from the start profile toward matching points on the end profile, one for
        /// each sample where the two points differ.
        /// </summary>
        public List<Line> Lines;
        public CurveLoop Path;
        /// <summary>
        /// Receives the station profiles from the parallel AddStationProfile calls in no set order.
        /// </summary>
        public ConcurrentBag<AlignmentCreator.Common.Modes.CrossSectionsMode.Data.StationProfile> Profiles;
    }
}
