/*
 * Extension methods for the alignment tooling, built on the Revit API. They cover plan geometry
 * tests (point in polygon, left of a line, point on a segment) and curve work: splitting,
 * tessellating into line chains, and moving between arc-length fractions and points. They also
 * remove duplicate points, check documents and families, and hide, unhide or override elements in
 * the open views. Several helpers chain together: GetCurves feeds ToLines, which relies on
 * DistinctByDistance, and GetCenter then evaluates that chain at half length through
 * EvaluateLinear. The view helpers start a transaction only when the document is not already
 * modifiable, so they work inside or outside a caller's transaction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.Curves;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using DrawingPoint = System.Drawing.Point;
using Family = Autodesk.Revit.DB.Family;
using Line = Autodesk.Revit.DB.Line;
using SetComparisonResult = Autodesk.Revit.DB.SetComparisonResult;
using View = Autodesk.Revit.DB.View;
using LineSegment = AlignmentCreator.Geometry.Curves.LineSegment;

namespace AlignmentCreator.Extensions;

public static partial class GeneralExtensions
{
    /// <summary>
    /// View types that count as graphical. IsGraphicalView tests membership, and GetGraphicalView
    /// sorts fallback views by the order derived from this set.
    /// </summary>
    private static readonly HashSet<ViewType> GraphicalViewTypes = new HashSet<ViewType>(new ViewType[11]
    {
        ViewType.ThreeD,
        ViewType.FloorPlan,
        ViewType.Section,
        ViewType.CeilingPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Legend,
        ViewType.DraftingView,
        ViewType.EngineeringPlan,
        ViewType.Detail,
        ViewType.Walkthrough
    });

    /// <summary>
    /// Gives each view type its index in the set's enumeration. GetGraphicalView sorts by this
    /// index, and types missing from the map sort last through int.MaxValue.
    /// </summary>
    private static readonly Dictionary<ViewType, int> GraphicalViewTypeOrder = Enumerable.Select(GraphicalViewTypes, (ViewType vt, int i) => new { vt, i }).ToDictionary(x => x.vt, x => x.i);

    public static bool IsPointInPolygon(this XYZ testPoint, CurveLoop polygon)
    {
        // Each curve's start point becomes a polygon vertex. For a closed loop every end point
        // repeats the next start, so no corner is lost, but an arc counts only by its start point.
        List<XYZ> polygon2 = Enumerable.ToList(Enumerable.Select(polygon, (Curve c) => c.GetEndPoint(0)));
        return IsPointInPolygon(testPoint, polygon2);
    }

    public static bool IsPointInPolygon(this XYZ testPoint, IList<XYZ> polygon)
    {
        bool result = false;
        // Even-odd ray casting. num always holds the previous vertex index and starts at the last
        // vertex, so the closing edge from last to first is tested first.
        int num = polygon.Count - 1;
        for (int i = 0; i < polygon.Count; i++)
        {
            // An edge counts when it straddles the horizontal line through the point (one end
            // strictly below, the other at or above) and crosses that line left of the point.
            // Because the test requires different Y values, the division never divides by zero.
            // Example: square (0,0),(2,0),(2,2),(0,2) with point (1,1). Only the edge x=0 crosses
            // to the left, so there is one toggle and the point is inside.
            if (((polygon[i].Y < testPoint.Y && polygon[num].Y >= testPoint.Y) || (polygon[num].Y < testPoint.Y && polygon[i].Y >= testPoint.Y)) && polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[num].Y - polygon[i].Y) * (polygon[num].X - polygon[i].X) < testPoint.X)
            {
                // Each crossing toggles the result, so an odd number of crossings means inside.
                result = !result;
            }
            num = i;
        }
        return result;
    }

    public static bool IsOpenNow(this Family family)
    {
        try
        {
            // A null or deleted family counts as not open.
            if (!family?.IsValidObject ?? true)
            {
                return false;
            }
            // Keeps only the application's family documents that are modifiable, share the family
            // owner's project GUID (CompareDocuments), pass the title-based open check, and have a
            // title exactly equal to the family name.
            List<Document> list = Enumerable.ToList(Enumerable.Where(Enumerable.Where(Enumerable.Where(Enumerable.Where(Enumerable.Where(Enumerable.Where(Enumerable.Cast<Document>(family.Document.Application.Documents), (Document d) => d != null), (Document d) => d.IsFamilyDocument), (Document d) => d.IsModifiable), (Document d) => d.CompareDocuments(family.Document)), (Document d) => d.IsOpenNow()), (Document d) => d.Title.Equals(family.Name)));
            return Enumerable.Any(list);
        }
        catch
        {
            // Any exception raised while querying documents is reported as not open.
            return false;
        }
    }

    public static bool IsOpenNow(this Document doc)
    {
        try
        {
            if (!doc?.IsValidObject ?? true)
            {
                return false;
            }
            // Title is the only key, so any open document with an equal title makes this true.
            return Enumerable.Any(Enumerable.Cast<Document>(doc.Application.Documents), (Document d) => d.Title == doc.Title);
        }
        catch
        {
            return false;
        }
    }

    public static bool CompareDocuments(this Document document1, Document document2)
    {
        try
        {
            // Compares the Building project-level GUIDs produced by the IFC exporter utilities for
            // both documents, ignoring case. Any exception, including one from either document,
            // yields false.
            return ExporterIFCUtils.CreateProjectLevelGUID(document1, IFCProjectLevelGUIDType.Building).ToLower().Equals(ExporterIFCUtils.CreateProjectLevelGUID(document2, IFCProjectLevelGUIDType.Building).ToLower());
        }
        catch
        {
            return false;
        }
    }

    public static List<GeometryObject> GetGeometryObjects(this Element element)
    {
        List<GeometryObject> list = new List<GeometryObject>();
        // ComputeReferences makes the returned objects carry references, and
        // IncludeNonVisibleObjects adds geometry that views would not show.
        GeometryElement val = element.get_Geometry(new Options
        {
            ComputeReferences = true,
            IncludeNonVisibleObjects = true
        });
        // Instances are flattened one level: their GetInstanceGeometry content replaces the
        // instance itself. Instances nested inside that content are added as they are, without
        // further expansion.
        foreach (GeometryObject item in val)
        {
            if (item is GeometryInstance val2)
            {
                GeometryElement instanceGeometry = val2.GetInstanceGeometry();
                foreach (GeometryObject item2 in instanceGeometry)
                {
                    if (item2 is GeometryObject val3)
                    {
                        list.Add(val3);
                    }
                }
                continue;
            }
            if (item is GeometryObject val6)
            {
                list.Add(val6);
            }
        }
        return list;
    }

    public static XYZ Clone(this XYZ point)
    {
        return new XYZ(point.X, point.Y, point.Z);
    }

    /// <summary>
    /// Replaces only Z (default 0), giving the point's projection onto a horizontal plane.
    /// </summary>
    public static XYZ Flat(this XYZ point, double Z = 0.0)
    {
        return new XYZ(point.X, point.Y, Z);
    }

    public static XYZ SetY(this XYZ point, double Y = 0.0)
    {
        return new XYZ(point.X, Y, point.Z);
    }

    /// <summary>
    /// Order-sensitive comparison. Lists must have equal counts, and each pair at the same index
    /// must pass IsAlmostEqualTo.
    /// </summary>
    public static bool Equals(this List<XYZ> list1, List<XYZ> list2)
    {
        if (!list1.Count.Equals(list2.Count))
        {
            return false;
        }
        for (int i = 0; i < list1.Count; i++)
        {
            if (!list1[i].IsAlmostEqualTo(list2[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Math.Round with a digit count rounds midpoints to even, so 2.5 with 0 digits gives 2.
    /// </summary>
    public static double Round(this double source, int roundValue)
    {
        return System.Math.Round(source, roundValue);
    }

    public static XYZ GetReferencePointPosition(this FamilyInstance familyInstance)
    {
        // Assumes GetReferencePoint finds a match; it yields null otherwise.
        return familyInstance.GetReferencePoint().Position;
    }

    public static ReferencePoint GetReferencePoint(this FamilyInstance familyInstance)
    {
        // Takes the instance's dependent elements of class ReferencePoint and resolves them in the
        // instance's document. It then returns the first one named exactly "Směrový bod", or null.
        List<ReferencePoint> list = Enumerable.ToList(Enumerable.Cast<ReferencePoint>(Enumerable.Where(Enumerable.Select(familyInstance.GetDependentElements(new ElementClassFilter(typeof(ReferencePoint))), (ElementId id) => familyInstance.Document.GetElement(id)), (Element e) => e is ReferencePoint)));
        return Enumerable.FirstOrDefault(list, (ReferencePoint rp) => rp.Name.Equals("Směrový bod"));
    }

    public static List<XYZ> DistinctXY(this IEnumerable<XYZ> points, int roundValue = 9)
    {
        // Keeps the first point of each group whose X and Y agree after rounding to roundValue
        // digits. Z is ignored, and the original unrounded point is kept in input order. Example
        // with 6 digits: (1.0000001,2,0) and (1.0000004,2,5) both key to (1,2), so the second is
        // dropped.
        HashSet<(double, double)> hashSet = new HashSet<(double, double)>();
        List<XYZ> list = new List<XYZ>();
        foreach (XYZ point in points)
        {
            (double, double) item = (System.Math.Round(point.X, roundValue), System.Math.Round(point.Y, roundValue));
            if (hashSet.Add(item))
            {
                list.Add(point);
            }
        }
        return list;
    }

    public static List<XYZ> DistinctXYZ(this IEnumerable<XYZ> points, int roundValue = 9)
    {
        // Same as DistinctXY but the key also includes Z, so points differing only in height are
        // both kept.
        HashSet<(double, double, double)> hashSet = new HashSet<(double, double, double)>();
        List<XYZ> list = new List<XYZ>();
        foreach (XYZ point in points)
        {
            (double, double, double) item = (System.Math.Round(point.X, roundValue), System.Math.Round(point.Y, roundValue), System.Math.Round(point.Z, roundValue));
            if (hashSet.Add(item))
            {
                list.Add(point);
            }
        }
        return list;
    }

    /// <summary>
    /// Walks the list cyclically, comparing each point with its successor; the last point is
    /// compared with the first. A successor closer than minDistance is removed, and the same point
    /// is tested again against its new neighbour; otherwise the walk advances. Example:
    /// (0,0,0),(0.001,0,0),(1,0,0) drops the middle point. Because of the wrap, a closing point
    /// equal to the start also goes. A one-point list compares the point with itself and comes back
    /// empty.
    /// </summary>
    public static List<XYZ> DistinctByDistance(this IEnumerable<XYZ> sourcePoints, double minDistance = 0.0026)
    {
        List<XYZ> list = Enumerable.ToList(sourcePoints);
        int num = 0;
        while (num < list.Count)
        {
            int num2 = (num.Equals(list.Count - 1) ? 0 : (num + 1));
            double num3 = list[num].DistanceTo(list[num2]);
            if (!(num3 < minDistance))
            {
                num++;
            }
            else
            {
                list.RemoveAt(num2);
            }
        }
        return list;
    }

    public static List<T> GetLastItems<T>(this IEnumerable<T> items, int countItems) where T : class
    {
        // Skips all but the last countItems items: 5 items with countItems 2 skip 3. The source is
        // enumerated twice, once by Count and once by Skip.
        return Enumerable.ToList(Enumerable.Skip(items, System.Math.Max(0, Enumerable.Count(items) - countItems)));
    }

    public static List<Arc> SplitHalf(this Arc arc)
    {
        List<Arc> list = new List<Arc>();
        // Swept angle equals length divided by radius. Arcs sweeping π or more (half a circle or
        // more) are cut at their midpoint; smaller arcs are returned unchanged. Example: radius 1,
        // length 4 gives angle 4 ≥ π, so the result is two arcs of length 2.
        double num = arc.ApproximateLength / arc.Radius;
        if (num >= System.Math.PI)
        {
            // Evaluate with normalized 0.5 gives the midpoint, and Project turns it back into a
            // raw parameter that MakeBound can use.
            double num2 = arc.Project(arc.Evaluate(0.5, true)).Parameter;
            try
            {
                Curve val = arc.Clone();
                Curve val2 = arc.Clone();
                val.MakeBound(arc.GetEndParameter(0), num2);
                val2.MakeBound(num2, arc.GetEndParameter(1));
                // If either MakeBound throws, the catch leaves the list empty, so callers get no
                // arcs for that input.
                list.AddRange(new List<Arc> { (Arc)val, (Arc)val2 });
            }
            catch
            {
            }
        }
        else
        {
            list.Add(arc);
        }
        return list;
    }

    public static XYZ GetControlPoint(this Curve curve)
    {
        // Unit tangents at the start and end of the curve. The end tangent is reversed below so
        // that both rays point toward the curve's inside corner.
        XYZ val = curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX.Normalize();
        XYZ val2 = curve.ComputeDerivatives(curve.GetEndParameter(1), false).BasisX.Normalize();
        Line val3 = Line.CreateUnbound(curve.GetEndPoint(0), val);
        Line val4 = Line.CreateUnbound(curve.GetEndPoint(1), val2.Negate());
        XYZ val5 = null;
        // The point where the two tangent lines meet. It is returned only when the intersector
        // reports Overlap; otherwise the result is null.
        SetComparisonResult val7 = CurveIntersector.Intersect(val3, val4, out IntersectionResultArray val6);
        if (val7 == SetComparisonResult.Overlap)
        {
            val5 = val6[0].XYZPoint;
        }
        return val5;
    }

    public static IEnumerable<XYZ> GetLastDividedPoints(this Curve curve, double step, int countPoints)
    {
        // A line's tessellation is just its two end points, so step and countPoints have no effect
        // here.
        if (curve is Line)
        {
            return Enumerable.ToList<XYZ>((IEnumerable<XYZ>)curve.Tessellate());
        }
        // Working on the reversed curve makes parameter 0 the original end, so the points are
        // measured back from there.
        Curve val = curve.CreateReversed();
        double endParameter = val.GetEndParameter(0);
        double endParameter2 = val.GetEndParameter(1);
        List<XYZ> list = new List<XYZ>();
        for (int i = 0; i < countPoints; i++)
        {
            // Parameter increment for one step, assuming parameter grows in proportion to length.
            // Example: length 10, parameter range 0..10, step 2 gives an increment of 2.
            // countPoints 3 then samples 0, 2 and 4 from the original end.
            double num = (endParameter2 - endParameter) / (val.Length / step);
            num *= i;
            Autodesk.Revit.DB.XYZ item = val.Evaluate(endParameter + num, false);
            list.Add(item);
        }
        // Reversing restores the original direction, so the point nearest the original end comes
        // last.
        return Enumerable.Reverse(list);
    }

    public static CurveLoop TessellateOnLines(this CurveLoop curveLoop)
    {
        try
        {
            // A loop that already contains only lines is returned as it is, not copied.
            if (Enumerable.All(curveLoop, (Curve c) => c is Line))
            {
                return curveLoop;
            }
            List<Line> list = new List<Line>();
            foreach (Curve item in (IEnumerable<Curve>)curveLoop)
            {
                // Each curve's tessellated points lose neighbours closer than ShortCurveTolerance,
                // so no segment falls below that length.
                List<XYZ> list2 = DistinctByDistance(item.Tessellate(), GeometrySettings.ShortCurveTolerance);
                // For an open loop each curve becomes a chain of segments between its own points.
                // A closed loop is chained the same way, since its curves already close it.
                if (curveLoop.IsOpen())
                {
                    for (int i = 0; i < list2.Count - 1; i++)
                    {
                        list.Add(Line.CreateBound(list2[i], list2[i + 1]));
                    }
                    continue;
                }
                for (int j = 0; j < list2.Count - 1; j++)
                {
                    int index = j + 1;
                    list.Add(Line.CreateBound(list2[j], list2[index]));
                }
            }
            // CurveLoop.Create needs contiguous curves; any failure here or above returns the
            // input loop unchanged.
            return CurveLoop.Create((IList<Autodesk.Revit.DB.Curve>)Enumerable.ToList(Enumerable.Cast<Autodesk.Revit.DB.Curve>((System.Collections.IEnumerable)list)));
        }
        catch (System.Exception)
        {
            return curveLoop;
        }
    }

    public static double ProjectLinear(this List<Curve> curves, XYZ point)
    {
        // The first curve is the starting best candidate.
        Curve curve = Enumerable.First(curves);
        // Parallel.ForEach runs the body on several threads, so every read and write of curve
        // happens under this lock.
        object sync = new object();
        System.Threading.Tasks.Parallel.ForEach(curves, delegate (Curve c, ParallelLoopState state)
        {
            IntersectionResult val = c.Project(point.Flat(c.GetEndPoint(0).Z));
            if (val != null && val.XYZPoint == null)
            {
                // Stop prevents new iterations from starting, but iterations already running still
                // finish.
                state.Stop();
            }
            lock (sync)
            {
                // A curve becomes the best candidate when its projection distance beats the
                // current best's distance to the point. Each curve is projected with the point
                // moved to that curve's start height.
                if (val.Distance < curve.Distance(point))
                {
                    curve = c;
                }
            }
        });
        int num = curves.IndexOf(curve);
        // The station is the total length of all curves before the best one, plus the raw
        // projection parameter on it. This equals arc length only when each curve's raw parameter
        // measures length from its start.
        double num2 = Enumerable.Sum(Enumerable.Range(0, num), (int index) => curves[index].Length);
        return num2 + curve.Project(point.Flat(curve.GetEndPoint(0).Z)).Parameter;
    }

    public static XYZ EvaluateLinear(this CurveLoop curveLoop, double normalizedParameter, out int curveIndex)
    {
        curveIndex = 0;
        // Only loops made entirely of lines are evaluated; null or mixed loops give null.
        if (!(curveLoop?.All((Curve c) => c is Line) ?? false))
        {
            return null;
        }
        if (normalizedParameter < 0.0 || normalizedParameter > 1.0)
        {
            return null;
        }
        // The exact ends return the loop's first start point or last end point without any length
        // arithmetic.
        if (normalizedParameter.Equals(0.0))
        {
            curveIndex = 0;
            return Enumerable.First(curveLoop).GetEndPoint(0);
        }
        if (normalizedParameter.Equals(1.0))
        {
            curveIndex = Enumerable.Count(curveLoop) - 1;
            return Enumerable.Last(curveLoop).GetEndPoint(1);
        }
        // Turns the fraction into a length along the loop and walks the curves, accumulating
        // length. The first curve whose running end reaches the target holds the point. Example:
        // lines of 3 and 7 at 0.5 give a target of 5. The first line ends at 3, the second at 10 ≥
        // 5, so the fraction is (5−3)/7 ≈ 0.286 on curve 1.
        double num = normalizedParameter * curveLoop.GetExactLength();
        double num2 = 0.0;
        List<Curve> list = Enumerable.ToList(curveLoop);
        foreach (Curve item in list)
        {
            double num3 = num2 + item.Length;
            if (num3 >= num)
            {
                double num4 = num - num2;
                double num5 = num4 / item.Length;
                curveIndex = list.IndexOf(item);
                Autodesk.Revit.DB.XYZ result = item.Evaluate(num5, true);
                return result;
            }
            num2 = num3;
        }
        if (normalizedParameter.Equals(1.0))
        {
            curveIndex = Enumerable.Count(curveLoop) - 1;
            Autodesk.Revit.DB.XYZ result2 = Enumerable.Last(curveLoop).GetEndPoint(1);
            return result2;
        }
        return null;
    }

    /// <summary>
    /// Returns one or two (point, curve) pairs. It yields null for an empty, null or mixed
    /// sequence, a parameter outside 0..1, or any exception.
    /// </summary>
    public static List<(XYZ Point, Curve Curve)> EvaluateLinear(this IEnumerable<Curve> sourceCurves, double normalizedParameter, bool duplicatePoints = false)
    {
        try
        {
            if (!Enumerable.Any(sourceCurves))
            {
                return null;
            }
            if (!(sourceCurves?.All((Curve c) => c is Line) ?? false))
            {
                return null;
            }
            if (normalizedParameter < 0.0 || normalizedParameter > 1.0)
            {
                return null;
            }
            List<Curve> list = Enumerable.ToList(sourceCurves);
            double num = Enumerable.Sum(list, (Autodesk.Revit.DB.Curve c) => c.Length);
            double num2 = normalizedParameter * num;
            double num3 = 0.0;
            if (normalizedParameter.Equals(0.0))
            {
                Curve val = Enumerable.First(list);
                XYZ item = val.GetEndPoint(0);
                Curve item2 = Enumerable.First(list);
                return new List<(XYZ, Curve)> { (item, item2) };
            }
            if (normalizedParameter.Equals(1.0))
            {
                Curve val2 = Enumerable.Last(list);
                XYZ item = val2.GetEndPoint(1);
                Curve item2 = Enumerable.Last(list);
                return new List<(XYZ, Curve)> { (item, item2) };
            }
            // Same length walk as the CurveLoop overload, with the total taken as the sum of the
            // curve lengths.
            for (int i = 0; i < list.Count; i++)
            {
                Curve val3 = list[i];
                double num4 = num3 + val3.Length;
                if (!(num4 >= num2))
                {
                    num3 = num4;
                    continue;
                }
                double num5 = num2 - num3;
                double num6 = num5 / val3.Length;
                // Fractions within 1e-9 of 0 or 1 snap to exactly 0 or 1 so the joint test below
                // can use exact equality.
                if (num6 < 0.0 || System.Math.Round(num6, 9).Equals(0.0))
                {
                    num6 = 0.0;
                }
                else if (num6 > 1.0 || System.Math.Round(num6, 9).Equals(1.0))
                {
                    num6 = 1.0;
                }
                List<(XYZ, Curve)> list2 = new List<(XYZ, Curve)>();
                Curve curve = list[i];
                Autodesk.Revit.DB.XYZ val4 = curve.Evaluate(num6, true);
                list2.Add((val4, val3));
                if (duplicatePoints)
                {
                    try
                    {
                        if (num6.Equals(0.0))
                        {
                            Curve curve2 = list[i - 1];
                            Autodesk.Revit.DB.XYZ val5 = curve2.Evaluate(1.0, true);
                            list2.Insert(0, (val5, list[i - 1]));
                        }
                        else if (num6.Equals(1.0))
                        {
                            Curve curve3 = list[i + 1];
                            Autodesk.Revit.DB.XYZ val6 = curve3.Evaluate(0.0, true);
                            list2.Add((val6, list[i + 1]));
                        }
                    }
                    catch
                    {
                    }
                    return list2;
                }
                return list2;
            }
        }
        catch
        {
        }
        return null;
    }

    public static double GetNormalizedParameter(this CurveLoop curveLoop, XYZ pointOnCurveLoop)
    {
        double num = curveLoop.GetExactLength();
        double num2 = 0.0;
        foreach (Curve current in curveLoop)
        {
            IntersectionResult val = current.Project(pointOnCurveLoop);
            if (val != null && val.Distance <= GeometrySettings.ShortCurveTolerance)
            {
                double endParameter = current.GetEndParameter(0);
                double endParameter2 = current.GetEndParameter(1);
                // Assumes the parameter grows in proportion to length, so the parameter fraction
                // is scaled by the curve's length.
                double num3 = (val.Parameter - endParameter) / (endParameter2 - endParameter);
                num2 += current.Length * num3;
                return num2 / num;
            }
            num2 += current.Length;
        }
        // A point not within tolerance of any curve raises an exception instead of returning a
        // value.
        throw new System.InvalidOperationException($"No intersection result found to {pointOnCurveLoop}.");
    }

    public static XYZ ProjectOnto(this XYZ point, XYZ planeOrigin, XYZ planeNormal)
    {
        // Subtracts the component of (point − origin) along the normal. The normal must have unit
        // length; with length 2 the point would move four times its height. Example: normal
        // (0,0,1), origin at z=0, point (1,2,5) gives (1,2,0).
        return point - planeNormal.DotProduct(point.Subtract(planeOrigin)) * planeNormal;
    }

    public static XYZ ProjectOnto(this XYZ point, Plane plane)
    {
        return point - plane.Normal.DotProduct(point.Subtract(plane.Origin)) * plane.Normal;
    }

    public static XYZ IntersectWithPlane(this Line line, Plane plane)
    {
        // Projects two points of the line onto the plane. Plane.Project returns UV coordinates in
        // the plane's XVec/YVec basis, which are rebuilt into model points below.
        plane.Project(line.Origin, out UV uv, out double distance);
        plane.Project(line.Origin + line.Direction, out UV uv2, out double distance2);
        XYZ val = plane.Origin + uv.U * plane.XVec + uv.V * plane.YVec;
        XYZ val2 = plane.Origin + uv2.U * plane.XVec + uv2.V * plane.YVec;
        // Both points projecting to the same spot means the line is perpendicular to the plane, so
        // it meets the plane there.
        if (val.IsAlmostEqualTo(val2))
        {
            return val;
        }
        // The line's shadow on the plane. The line crosses the plane exactly where it crosses its
        // own shadow, and no crossing gives null.
        Line val3 = Line.CreateUnbound(val, val2 - val);
        if (CurveIntersector.Intersect(line, val3, out IntersectionResultArray val5) != SetComparisonResult.Disjoint)
        {
            IntersectionResult val4 = val5[0];
            return val4.XYZPoint;
        }
        return null;
    }

    /// <summary>
    /// True when the alignment element's shape is a valid element of the document.
    /// </summary>
    public static bool IsValid(this IAlignmentElement alignmentElement) => alignmentElement?.GetElement()?.IsValidObject == true;

    public static XYZ GetCenter(this IAlignmentElement alignmentElement)
    {
        XYZ val = null;
        // Points take the coordinate of their Point geometry. Segments take their half-length
        // point along the line chain. Any other element kind gives null.
        if (alignmentElement is ControlPoint || alignmentElement is VertexPoint)
        {
            DirectShape element = alignmentElement.GetElement();
            val = element?.GetPoint(null)?.Coord;
        }
        else if (alignmentElement is AlignmentSegment)
        {
            DirectShape element2 = alignmentElement.GetElement();
            if (element2 is null)
            {
                val = null;
            }
            else
            {
                List<Curve> curves = element2.GetCurves(null, toLines: true);
                val = ((curves is null) ? null : Enumerable.First(curves.EvaluateLinear(0.5, duplicatePoints: false)).Item1);
            }
        }
        return val;
    }

    public static XYZ GetCenter(this DirectShape directShape)
    {
        // A Point in the geometry wins; otherwise the result is the half-length point of the
        // shape's curves as lines. When neither exists the result is null.
        XYZ val = (directShape?.GetPoint(null))?.Coord;
        if (val == null)
        {
            val = (directShape?.GetCurves(null, toLines: true))?.EvaluateLinear(0.5)?.First().Item1;
        }
        return val;
    }

    public static List<Curve> ToLines(this IEnumerable<Autodesk.Revit.DB.Curve> curves)
    {
        // Input that is already all lines is only copied into a list.
        if (Enumerable.All(curves, (Autodesk.Revit.DB.Curve c) => c is Line))
        {
            return Enumerable.ToList(curves);
        }
        // All curves are tessellated in order into one chain, and points closer than
        // DistinctByDistance's default are removed, including a closing point equal to the first.
        // With fewer than two points left, the original curves are returned.
        List<XYZ> list = DistinctByDistance(Enumerable.SelectMany(curves, (Autodesk.Revit.DB.Curve c) => c.Tessellate()));
        if (list.Count < 2)
        {
            return Enumerable.ToList(curves);
        }
        List<Curve> list2 = Enumerable.ToList(Enumerable.Select(Enumerable.Range(0, list.Count - 1), delegate (int i)
        {
            XYZ val = list[i];
            XYZ val2 = list[i + 1];
            // Consecutive points judged equal by GeoAlgos.IsDoubleEqual are pushed apart so that
            // Line.CreateBound receives distinct ends. The start moves by (0.002,0.002,0) and the
            // end by (0.004,0.004,0.002), which leaves a segment about 0.0035 long.
            bool num = Others.MinimumBoundingBox.GeoAlgos.IsDoubleEqual(val.X, val2.X) && Others.MinimumBoundingBox.GeoAlgos.IsDoubleEqual(val.Y, val2.Y) && Others.MinimumBoundingBox.GeoAlgos.IsDoubleEqual(val.Z, val2.Z);
            XYZ val3;
            XYZ val4;
            if (num)
            {
                val3 = val.Add(new XYZ(0.002, 0.002, 0.0));
                val4 = val2.Add(new XYZ(0.004, 0.004, 0.002));
            }
            else
            {
                val3 = val;
                val4 = val2;
            }
            Autodesk.Revit.DB.Curve val5 = Line.CreateBound(val3, val4);
            return val5;
        }));
        return list2;
    }

    public static Autodesk.Revit.DB.Point GetPoint(this DirectShape directShape, Options options = null)
    {
        if (options == null)
        {
            options = new Options();
        }
        // The first Point among the top-level geometry objects, or null. Objects inside instances
        // are not searched.
        return Enumerable.FirstOrDefault(Enumerable.OfType<Autodesk.Revit.DB.Point>(directShape.get_Geometry(options)));
    }

    public static Solid GetSphere(this DirectShape directShape, Options options = null)
    {
        if (!directShape?.IsValidObject ?? true)
        {
            return null;
        }
        if (options == null)
        {
            options = new Options();
        }
        // Returns the first top-level solid that has positive volume but no faces and no edges, or
        // null.
        return Enumerable.FirstOrDefault(Enumerable.Where(Enumerable.OfType<Solid>(directShape.get_Geometry(options)), (Solid s) => s.Faces.IsEmpty && s.Edges.IsEmpty && s.Volume > 0.0));
    }

    public static List<Curve> GetCurves(this DirectShape directShape, Options options = null, bool toLines = true)
    {
        if (options == null)
        {
            options = new Options();
        }
        GeometryElement val = directShape.get_Geometry(options);
        // Only top-level Curve objects are taken; geometry inside instances is ignored.
        List<Curve> list = val != null ? Enumerable.ToList(Enumerable.OfType<Curve>(val)) : null;
        if (toLines)
        {
            list = ToLines(list);
        }
        return list;
    }

    public static CurveLoop TranslateToZ(this CurveLoop curveLoop, double Z = 0.0)
    {
        // The whole loop is shifted by one vertical offset, chosen so that its first start point
        // lands on Z. Other points keep their height differences; an empty loop stays empty.
        return CurveLoop.CreateViaTransform(curveLoop, Transform.CreateTranslation(XYZ.BasisZ * (Z - (Enumerable.FirstOrDefault(curveLoop)?.GetEndPoint(0).Z ?? Z))));
    }

    public static List<Curve> Split(this Curve curve, XYZ pointOnCurve)
    {
        // The point is moved to the curve's start height before projecting, so for a level curve
        // only its plan position matters. The projection gives a raw parameter.
        double parameter = curve.Project(pointOnCurve.Flat(curve.GetEndPoint(0).Z)).Parameter;
        List<Curve> list = new List<Curve>();
        try
        {
            Curve val = curve.Clone();
            val.MakeBound(curve.GetEndParameter(0), parameter);
            list.Add(val);
        }
        catch
        {
            // If either piece cannot be bound, for example when splitting at an end, the whole
            // curve is returned as a single item.
            return new List<Curve> { curve };
        }
        try
        {
            Curve val2 = curve.Clone();
            val2.MakeBound(parameter, curve.GetEndParameter(1));
            list.Add(val2);
        }
        catch
        {
            return new List<Curve> { curve };
        }
        return list;
    }

    public static List<Curve> Split(this Curve curve, double normalizedParameter)
    {
        // Maps the 0..1 fraction onto the raw parameter range. Example: range 2..6 at 0.25 gives
        // 3.
        double num = curve.ComputeRawParameter(normalizedParameter);
        List<Curve> list = new List<Curve>();
        try
        {
            Curve val = curve.Clone();
            val.MakeBound(curve.GetEndParameter(0), num);
            list.Add(val);
        }
        catch
        {
            return new List<Curve> { curve };
        }
        try
        {
            Curve val2 = curve.Clone();
            val2.MakeBound(num, curve.GetEndParameter(1));
            list.Add(val2);
        }
        catch
        {
            return new List<Curve> { curve };
        }
        return list;
    }

    public static bool IsEqualLines(this Line line1, Line line2)
    {
        // Lengths must match to 6 decimals and midpoints must be almost equal, so a line and its
        // reverse count as equal.
        if (!System.Math.Round(line1.Length, 6).Equals(System.Math.Round(line2.Length, 6)))
        {
            return false;
        }
        return line1.Evaluate(0.5, true).IsAlmostEqualTo(line2.Evaluate(0.5, true));
    }

    public static Autodesk.Revit.DB.Curve TranslateToZ(this Autodesk.Revit.DB.Curve curve, double Z = 0.0)
    {
        // Shifts the curve vertically so that its start point lands on Z; the rest keeps its
        // height differences.
        return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (Z - curve.GetEndPoint(0).Z)));
    }

    public static bool IsLeft(this XYZ point, Line line)
    {
        return point.IsLeft(line.GetEndPoint(0), line.GetEndPoint(1));
    }

    public static bool IsLeft(this XYZ point, XYZ p0, XYZ p1)
    {
        // 2D cross product of (p0 − point) and (p1 − point). It is positive when the point lies
        // left of the direction p0→p1, and Z is ignored. Example: p0 (0,0), p1 (1,0), point (0,1)
        // gives 1, so the point is left. Points on the line give false.
        return (p0.X - point.X) * (p1.Y - point.Y) - (p0.Y - point.Y) * (p1.X - point.X) > 0.0;
    }

    public static XYZ GetNormal(this CurveLoop curveLoop)
    {
        // Removes repeated tessellation points, first in 3D at 9 digits, then in plan at 6 digits.
        // Fewer than two points left gives null.
        List<XYZ> list = DistinctXY(DistinctXYZ(Enumerable.SelectMany(curveLoop, (Curve c) => c.Tessellate()), 9), 6);
        if (list.Count < 2)
        {
            return null;
        }
        XYZ val = Enumerable.Last(list).Subtract(Enumerable.First(list)).Normalize();
        // BasisZ × chord rotates the chord 90° counter-clockwise in plan: a chord of (1,0,0) gives
        // (0,1,0). The result has unit length only when the chord is level.
        XYZ val2 = XYZ.BasisZ.CrossProduct(val);
        return val2;
    }

    public static void HideElementsOnOpenedViews(this UIDocument uidoc, List<Element> elements)
    {
        // Deleted elements are dropped first, and the first remaining element's document is used
        // for every element.
        elements = Enumerable.ToList(Enumerable.Where(elements, (Element e) => e.IsValidObject));
        if (!uidoc?.IsValidObject ?? true)
            return;
        if (!Enumerable.Any(elements))
            return;
        Document doc = Enumerable.First(elements).Document;
        List<View> list = Enumerable.ToList(Enumerable.Where(Enumerable.Select(uidoc.GetOpenUIViews(), delegate (UIView v)
        {
            return doc.GetElement(v.ViewId) as View;
        }), (View v) => v != null));
        // A transaction is started only when the document is not already modifiable, so inside a
        // caller's transaction the work joins that one. Only a transaction started here is
        // committed.
        Transaction val2 = new Transaction(doc);
        if (!doc.IsModifiable)
        {
            val2.Start($"{"HideElementsOnOpenedViews"}");
        }
        foreach (View item in list)
        {
            try
            {
                // Hides only elements that CanBeHidden reports as hideable in that view. A failure
                // in one view is ignored and the remaining views are still processed.
                item.HideElements((System.Collections.Generic.ICollection<ElementId>)Enumerable.ToList(Enumerable.Select(Enumerable.Where(elements, (Element el) => el.CanBeHidden(item)), (Element el) => el.Id)));
            }
            catch (System.Exception)
            {
            }
        }
        if (val2.HasStarted())
        {
            val2.Commit();
        }
    }

    public static void HideElementsOnOpenedViews(this UIDocument uidoc, Document doc, List<ElementId> elementIds)
    {
        // Ids that no longer resolve in doc are dropped before hiding.
        List<Element> elements = Enumerable.ToList(Enumerable.Where(Enumerable.Select(elementIds, (ElementId id) => doc.GetElement(id)), (Element e) => e != null));
        uidoc.HideElementsOnOpenedViews(elements);
    }

    public static void UnhideElementsOnOpenedViews(this UIDocument uidoc, List<Element> elements)
    {
        elements = Enumerable.ToList(Enumerable.Where(elements, (Element e) => e.IsValidObject));
        if (!uidoc?.IsValidObject ?? true)
            return;
        if (!Enumerable.Any(elements))
            return;
        Document doc = Enumerable.First(elements).Document;
        List<View> list = Enumerable.ToList(Enumerable.Where(Enumerable.Select(uidoc.GetOpenUIViews(), delegate (UIView v)
        {
            return doc.GetElement(v.ViewId) as View;
        }), (View v) => v != null));
        Transaction val2 = new Transaction(doc);
        if (!doc.IsModifiable)
        {
            val2.Start($"{"UnhideElementsOnOpenedViews"}");
        }
        foreach (View item in list)
        {
            try
            {
                // Only elements currently hidden in that view are passed to UnhideElements.
                item.UnhideElements((System.Collections.Generic.ICollection<ElementId>)Enumerable.ToList(Enumerable.Select(Enumerable.Where(elements, (Element el) => el.IsHidden(item)), (Element el) => el.Id)));
            }
            catch (System.Exception)
            {
            }
        }
        if (val2.HasStarted())
        {
            val2.Commit();
        }
    }

    public static void UnhideElementsOnOpenedViews(this UIDocument uidoc, Document doc, List<ElementId> elementIds)
    {
        // Ids that no longer resolve in doc are dropped before unhiding.
        List<Element> elements = Enumerable.ToList(Enumerable.Where(Enumerable.Select(elementIds, (ElementId id) => doc.GetElement(id)), (Element e) => e != null));
        uidoc.UnhideElementsOnOpenedViews(elements);
    }

    public static void SetOverrideGraphicsOnOpenedViews(this UIDocument uidoc, IEnumerable<Element> elements, OverrideGraphicSettings overrideGraphicSettings)
    {
        if ((!uidoc?.IsValidObject ?? true) || !Enumerable.Any(elements) || overrideGraphicSettings == null)
            return;
        Document val = Enumerable.First(elements).Document;
        // This transaction makes the document modifiable, so the per-element calls below start
        // none of their own and everything is committed once here.
        Transaction val2 = new Transaction(val);
        if (!val.IsModifiable)
        {
            val2.Start($"{"SetOverrideGraphicsOnOpenedViews"}");
        }
        foreach (Element element in elements)
        {
            uidoc.SetOverrideGraphicsOnOpenedViews(element, overrideGraphicSettings);
        }
        if (val2.HasStarted())
        {
            val2.Commit();
        }
    }

    public static void SetOverrideGraphicsOnOpenedViews(this UIDocument uidoc, Element element, OverrideGraphicSettings overrideGraphicSettings, bool compareOverrideGraphics = false)
    {
        if ((!uidoc?.IsValidObject ?? true) || (!element?.IsValidObject ?? true) || overrideGraphicSettings == null)
            return;
        Document document = element.Document;
        // A lazy query, re-run by both Any and foreach.
        IEnumerable<View> enumerable = Enumerable.Where(Enumerable.Select(uidoc.GetOpenUIViews(), delegate (UIView v)
        {
            return document.GetElement(v.ViewId) as View;
        }), (View v) => v != null);
        if (!Enumerable.Any(enumerable))
        {
            return;
        }
        Transaction val = new Transaction(document);
        if (!document.IsModifiable)
        {
            val.Start($"{"SetOverrideGraphicsOnOpenedViews"}");
        }
        foreach (View item in enumerable)
        {
            try
            {
                // A failure in one view is ignored, and the remaining views still get the
                // overrides.
                item.SetElementOverrides(element.Id, overrideGraphicSettings);
            }
            catch (System.Exception)
            {
            }
        }
        if (val.HasStarted())
        {
            val.Commit();
        }
    }

    public static bool AreSequenceEqual(this IEnumerable<System.Guid> list1, IEnumerable<System.Guid> list2)
    {
        if (Enumerable.Count(list1) != Enumerable.Count(list2))
        {
            return false;
        }
        // Both lists are sorted before comparison, so order is ignored but each duplicate must
        // appear equally often. Example: [a,b,a] matches [a,a,b], while [a,b] does not match
        // [b,b].
        List<System.Guid> list3 = Enumerable.ToList(Enumerable.OrderBy(list1, (System.Guid id) => id));
        List<System.Guid> list4 = Enumerable.ToList(Enumerable.OrderBy(list2, (System.Guid id) => id));
        return Enumerable.SequenceEqual(list3, list4);
    }

    public static bool EqualsWithTolerance(this System.Windows.Point p1, System.Windows.Point p2, double tolerance = 1E-09)
    {
        // Per-axis absolute difference, with the tolerance itself still counting as equal.
        return System.Math.Abs(p1.X - p2.X) <= tolerance && System.Math.Abs(p1.Y - p2.Y) <= tolerance;
    }

    public static bool IsPointOnSegment(this LineSegment lineSegment, System.Windows.Point point, double tolerance = 1E-09)
    {
        // 2D cross product of (point − From) and (To − From). Zero means collinear, and because
        // the value is not normalized the tolerance effectively tightens as the segment grows.
        double x = (point.Y - lineSegment.From.Y) * (lineSegment.To.X - lineSegment.From.X) - (point.X - lineSegment.From.X) * (lineSegment.To.Y - lineSegment.From.Y);
        if (System.Math.Abs(x) > tolerance)
        {
            return false;
        }
        // A negative dot product means the point lies before From.
        double num = (point.X - lineSegment.From.X) * (lineSegment.To.X - lineSegment.From.X) + (point.Y - lineSegment.From.Y) * (lineSegment.To.Y - lineSegment.From.Y);
        if (num < 0.0)
        {
            return false;
        }
        double num2 = (lineSegment.To.X - lineSegment.From.X) * (lineSegment.To.X - lineSegment.From.X) + (lineSegment.To.Y - lineSegment.From.Y) * (lineSegment.To.Y - lineSegment.From.Y);
        // A dot product beyond the squared length means the point lies past To. Example: From
        // (0,0), To (2,0) and point (3,0) give a dot of 6 > 4, so false.
        if (num > num2)
        {
            return false;
        }
        return true;
    }

    public static System.Windows.Point ToPoint(this XYZ point)
    {
        return new System.Windows.Point(point.X, point.Y);
    }

    public static double GetProjectionWidth(this CurveLoop curveLoop)
    {
        // Plan distance between the loop's first start and last end; intermediate points and
        // heights are ignored. Example: (0,0,5) to (3,4,0) gives 5.
        return Enumerable.First(curveLoop).GetEndPoint(0).Flat().DistanceTo(Enumerable.Last(curveLoop).GetEndPoint(1)
            .Flat());
    }

    public static XYZ GetProjectionCenter(this CurveLoop curveLoop)
    {
        XYZ val = Enumerable.FirstOrDefault(curveLoop).GetEndPoint(0).Flat();
        XYZ val2 = Enumerable.LastOrDefault(curveLoop).GetEndPoint(1).Flat();
        // When start and end meet in plan, the result is the half-length point of the line chain
        // instead.
        if (val.DistanceTo(val2) <= GeometrySettings.ShortCurveTolerance)
        {
            return curveLoop.ToLines().EvaluateLinear(0.5, true)?.FirstOrDefault().Item1;
        }
        // A vertical line through the plan midpoint of start and end, based at
        // ExtremeMinElevation. The first curve it hits supplies the result, and no hit gives null.
        XYZ val3 = val.Add(val2).Multiply(0.5).Flat(GeometrySettings.ExtremeMinElevation);
        Line val4 = Line.CreateUnbound(val3, XYZ.BasisZ);
        XYZ val5 = null;
        foreach (Curve item in curveLoop)
        {
            if (CurveIntersector.Intersect(val4, item, out IntersectionResultArray val6) != SetComparisonResult.Disjoint)
            {
                val5 = val6[0].XYZPoint;
                break;
            }
        }
        return val5;
    }

    public static Autodesk.Revit.DB.Point CreatePoint(this XYZ sourcePoint, ElementId graphicStyleId = null, int size = 6)
    {
        Autodesk.Revit.DB.Point val = null;
        try
        {
            if (graphicStyleId == null)
            {
                graphicStyleId = ElementId.InvalidElementId;
            }
            // Looks up a non-public static Point.Create through reflection. It is called with the
            // position, the style, the enum value named "Visible" of its third parameter type, and
            // size. Failures of the lookup or the call are swallowed.
            System.Reflection.MethodInfo method = typeof(Autodesk.Revit.DB.Point).GetMethod("Create", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            if (method != null)
            {
                try
                {
                    val = (Autodesk.Revit.DB.Point)method.Invoke(null, new object[4] { sourcePoint, graphicStyleId, System.Enum.Parse(method.GetParameters()[2].ParameterType, "Visible"), size });
                }
                catch (System.Exception)
                {
                }
            }
        }
        catch
        {
        }
        if (val == null)
        {
            // Fallback to the public factory, which takes no size.
            val = Autodesk.Revit.DB.Point.Create(sourcePoint, graphicStyleId);
        }
        return val;
    }

    public static double ToRadians(this double degrees)
    {
        // Example: 180 gives π.
        return System.Math.PI / 180.0 * degrees;
    }

    public static double ToDegrees(this double radians)
    {
        return 180.0 / System.Math.PI * radians;
    }

    public static XYZ GetProjectDirection(this CurveLoop curveLoop)
    {
        XYZ val = Enumerable.First(curveLoop).GetEndPoint(0).Flat();
        XYZ val2 = Enumerable.Last(curveLoop).GetEndPoint(1).Flat();
        // Unit plan vector from the loop's first start point to its last end point.
        return val2.Subtract(val).Normalize();
    }

    public static List<string> ToStringList(this CurveLoop curveLoop)
    {
        // Unique tessellated points (9 digits, XYZ) as XYZ.ToString text; a null or empty loop
        // gives an empty list.
        return (curveLoop?.Any() ?? false) ? Enumerable.ToList(Enumerable.Select(DistinctXYZ(Enumerable.SelectMany(curveLoop, (Curve c) => c.Tessellate())), (XYZ p) => p.ToString())) : new List<string>();
    }

    public static double GetMaxWidth(this CurveLoop curveLoop, bool isProjectionWidth = false)
    {
        // Tessellated points from every curve. The loop below compares every pair, so cost grows
        // with the square of the point count.
        List<XYZ> list = Enumerable.ToList(Enumerable.SelectMany(curveLoop, (Curve c) => c.Tessellate()));
        if (isProjectionWidth)
        {
            // Flattening to Z=0 makes this the widest distance in plan.
            list = Enumerable.ToList(Enumerable.Select(list, (XYZ p) => p.Flat(0.0)));
        }
        double num = 0.0;
        for (int i = 0; i < list.Count; i++)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                double num2 = list[i].DistanceTo(list[j]);
                if (num2 > num)
                {
                    num = num2;
                }
            }
        }
        return num;
    }

    public static bool IsDifferentTypes(this IEnumerable<object> elements)
    {
        // Each element's runtime type is compared with the first element's, and null counts as a
        // null type. An empty sequence gives false; [null, "a"] gives true.
        return !Enumerable.All(elements, (object e) => e?.GetType() == Enumerable.FirstOrDefault(elements)?.GetType());
    }

    public static bool IsMultiSelection(this IEnumerable<IAlignmentElement> alignmentElements, EditModeController controller)
    {
        // True for two or more elements when the controller is null or its MultiSelection returns
        // false.
        return Enumerable.Count(alignmentElements) > 1 && !(controller?.MultiSelection(alignmentElements) ?? false);
    }

    public static bool IsSequential(this IEnumerable<int> list)
    {
        // Neighbours must differ by exactly 1 in either direction, so [3,4,3] passes and [1,3]
        // fails. Fewer than two items pass.
        return (Enumerable.Count(list) >= 2) ? Enumerable.All(Enumerable.Zip(list, Enumerable.Skip(list, 1), (int first, int second) => second - first), (int difference) => System.Math.Abs(difference) == 1) : true;
    }

    public static bool IsAscending(this IEnumerable<double> numbers)
    {
        // Strictly increasing: equal neighbours fail, while empty or single-item input passes.
        return Enumerable.All(Enumerable.Zip(numbers, Enumerable.Skip(numbers, 1), (double first, double second) => second > first), (bool isGreater) => isGreater);
    }

    /// <summary>
    /// Searches for target as a contiguous run using exact double equality. Example: [1,2,3,4]
    /// contains [2,3] but not [2,4]. An empty target gives false.
    /// </summary>
    public static bool IsSubsequence(this IList<double> source, IList<double> target)
    {
        if (target.Count == 0 || target.Count > source.Count)
        {
            return false;
        }
        for (int i = 0; i <= source.Count - target.Count; i++)
        {
            bool flag = true;
            for (int j = 0; j < target.Count; j++)
            {
                if (source[i + j] != target[j])
                {
                    flag = false;
                    break;
                }
            }
            if (flag)
            {
                return true;
            }
        }
        return false;
    }

    public static System.Windows.Point ToPoint(this DrawingPoint point)
    {
        return new System.Windows.Point(point.X, point.Y);
    }

    public static List<XYZ> GetPoints(this BoundingBoxXYZ bbox, bool applyTransform = true)
    {
        List<XYZ> list = new List<XYZ>();
        // Bottom face at Min.Z, then top face at Max.Z, both in the same corner order. Index 0 is
        // Min and index 6 is Max in the box's local coordinates.
        list.Add(new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z));
        list.Add(new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z));
        list.Add(new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z));
        list.Add(new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z));
        list.Add(new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Max.Z));
        list.Add(new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Max.Z));
        list.Add(new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z));
        list.Add(new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Max.Z));
        if (applyTransform)
        {
            // Maps the local corners into model coordinates through the box transform.
            list = Enumerable.ToList(Enumerable.Select(list, delegate (XYZ point)
            {
                Transform transform = bbox.Transform;
                return transform.OfPoint(point);
            }));
        }
        return list;
    }

    public static BoundingBoxXYZ Scale(this BoundingBoxXYZ bbox, double scaleFactor)
    {
        if (bbox == null)
        {
            return bbox;
        }
        // Works on local corners, so the box transform is copied unchanged.
        List<XYZ> points = bbox.GetPoints(false);
        XYZ val = new XYZ((bbox.Min.X + bbox.Max.X) / 2.0, (bbox.Min.Y + bbox.Max.Y) / 2.0, (bbox.Min.Z + bbox.Max.Z) / 2.0);
        List<XYZ> list = new List<XYZ>();
        foreach (XYZ item in points)
        {
            XYZ val2 = item.Subtract(val);
            double num = val2.GetLength();
            XYZ val3 = val2.Normalize();
            // Moves each corner along its direction from the center to scaleFactor times its
            // distance. Example: Min (0,0,0), Max (2,2,2) with factor 2 give center (1,1,1), Min
            // (−1,−1,−1) and Max (3,3,3).
            XYZ item2 = val + val3 * num * scaleFactor;
            list.Add(item2);
        }
        BoundingBoxXYZ val4 = new BoundingBoxXYZ
        {
            Min = list[0],
            Max = list[6]
        };
        val4.Transform = bbox.Transform;
        return val4;
    }

    public static bool IsGraphicalView(this View view)
    {
        // Invalid views and view templates never count as graphical.
        if (!view?.IsValidObject ?? true)
        {
            return false;
        }
        if (view.IsTemplate)
        {
            return false;
        }
        return GraphicalViewTypes.Contains(view.ViewType);
    }

    public static View GetGraphicalView(this UIDocument uidoc)
    {
        if (!uidoc?.IsValidObject ?? true)
        {
            return null;
        }
        // Prefers the first open UI view that resolves to a View.
        View val = Enumerable.FirstOrDefault(Enumerable.Where(Enumerable.Select(uidoc.GetOpenUIViews(), delegate (UIView v)
        {
            return uidoc.Document.GetElement(v.ViewId) as View;
        }), (View v) => v != null));
        if (val == null)
        {
            // Otherwise picks a non-template view ordered by GraphicalViewTypeOrder. OrderBy is
            // stable, so ties keep collector order, and no view at all gives null.
            val = Enumerable.FirstOrDefault(Enumerable.OrderBy(Enumerable.Where(Enumerable.Cast<View>(new FilteredElementCollector(uidoc.Document).OfClass(typeof(View))), (View v) => !v.IsTemplate), (View v) => GraphicalViewTypeOrder.TryGetValue(v.ViewType, out int order) ? order : int.MaxValue));
        }
        return val;
    }

    public static void SetGraphicalView(this UIDocument uidoc)
    {
        try
        {
            if (!uidoc?.IsValidObject ?? true)
                return;
            // Switches only when the active graphical view is missing or not graphical; any
            // exception from the switch is swallowed.
            if (!uidoc?.ActiveGraphicalView?.IsGraphicalView() ?? true)
            {
                uidoc.ActiveView = uidoc.GetGraphicalView();
            }
        }
        catch (System.Exception)
        {
        }
    }
}
