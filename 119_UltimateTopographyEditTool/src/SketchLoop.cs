/*
 * Wraps an ordered run of at least two split-line segments and a closing point, and edits the
 * boundary that hosts the first segment. The constructor finds the segment whose start point lies
 * nearest the closing point and records that distance; with fewer than two segments it returns
 * early and leaves IsValid false. CloseLoop replaces the boundary path between the first and last
 * segment starts with two straight lines through the closing point and records their curves and
 * directions. MergeWith and RemoveCurvesBetween then use those recorded curves and directions to
 * join two loops, and TrimToDistance builds a new, shorter loop from the segments near the closing
 * point. CloseLoop must run before the merge methods, because they read the curves and directions
 * it sets.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Fields stay null or zero when the constructor gets fewer than two segments; IsValid tells the
/// two cases apart.
/// </summary>
internal sealed class SketchLoop
{
    private readonly XYZ _closingPoint;
    private readonly IList<SplitLine2> _segments;
    private Boundary _loop;
    private SketchCurve _firstCurve;
    private SketchCurve _lastCurve;
    private XYZ _startDirection;
    private XYZ _endDirection;
    private readonly double _closingDistance;
    private SplitLine2 _closestSegment;
    private readonly bool _isValid;

    public SketchLoop(IList<SplitLine2> segments, XYZ closingPoint)
    {
        // Early return: _segments, _loop and _closestSegment stay null, so most getters and
        // CloseLoop would fail on such an instance.
        if (segments.Count < 2)
        {
            return;
        }

        _closingPoint = closingPoint;
        _segments = segments;
        // The boundary is taken from the host of the first segment; the other segments are assumed
        // to be on the same boundary.
        SetLoop(GetSketchSegments().FirstOrDefault()?.GetHost());
        _closestSegment = FindClosestSegment(segments, closingPoint);
        // Distance from the start point of the nearest segment to the closing point;
        // TrimToDistance compares it with its limit.
        _closingDistance = _closestSegment.GetStartPoint().DistanceTo(closingPoint);
        _isValid = true;
    }

    public IList<SplitLine2> GetSketchSegments()
    {
        return _segments;
    }

    public Boundary GetLoop()
    {
        return _loop;
    }

    private void SetLoop(Boundary loop)
    {
        _loop = loop;
    }

    public XYZ GetStartPoint()
    {
        return GetSketchSegments().First().GetStartPoint();
    }

    /// <summary>
    /// The "end point" is the start point of the last segment, not its end.
    /// </summary>
    public XYZ GetEndPoint()
    {
        return GetSketchSegments().Last().GetStartPoint();
    }

    public SketchCurve GetFirstCurve()
    {
        return _firstCurve;
    }

    private void SetFirstCurve(SketchCurve curve)
    {
        _firstCurve = curve;
    }

    public SketchCurve GetLastCurve()
    {
        return _lastCurve;
    }

    private void SetLastCurve(SketchCurve curve)
    {
        _lastCurve = curve;
    }

    public XYZ GetStartDirection()
    {
        return _startDirection;
    }

    private void SetStartDirection(XYZ direction)
    {
        _startDirection = direction;
    }

    public XYZ GetEndDirection()
    {
        return _endDirection;
    }

    private void SetEndDirection(XYZ direction)
    {
        _endDirection = direction;
    }

    public double GetClosingDistance()
    {
        return _closingDistance;
    }

    public bool IsValid
    {
        get { return _isValid; }
    }

    /// <summary>
    /// Keeps the earlier segment on a tie, because the comparison is strictly less than; for start
    /// distances 3, 1, 1 the second segment is chosen.
    /// </summary>
    private SplitLine2 FindClosestSegment(IList<SplitLine2> segments, XYZ point)
    {
        return segments.Aggregate((closest, next) =>
            next.GetStartPoint().DistanceTo(point) < closest.GetStartPoint().DistanceTo(point) ? next : closest);
    }

    /// <summary>
    /// Splits the boundary at the first and last segment starts, builds lines start→closing point
    /// and closing point→end, and puts them in place of the first path between those points.
    /// </summary>
    public void CloseLoop()
    {
        GetLoop().SplitAtEndpoints(GetSketchSegments().First().GetStartPoint(), GetSketchSegments().Last().GetStartPoint());
        Line toEnd = Line.CreateBound(_closingPoint, GetEndPoint());
        // Start direction comes from the closing→end line and end direction from the start→closing
        // line; IsClockwiseTo depends on this pairing.
        SetStartDirection(toEnd.Direction.Normalize());
        SetLastCurve(new SketchCurve(toEnd));
        Line fromStart = Line.CreateBound(GetStartPoint(), _closingPoint);
        SetEndDirection(fromStart.Direction.Normalize());
        SetFirstCurve(new SketchCurve(fromStart));
        // Item1 is the first path that GetPathsBetween returns; its curves are the ones replaced.
        IList<SketchCurve> replacedCurves = GetLoop().GetPathsBetween(GetSketchSegments().First().GetStartPoint(), GetSketchSegments().Last().GetStartPoint()).Item1;
        // The position of the first replaced curve is taken before the removal, so the new lines
        // go where the old path began.
        int index = GetLoop().GetSketchCurves().IndexOf(replacedCurves.FirstOrDefault());
        foreach (SketchCurve curve in replacedCurves)
        {
            GetLoop().GetSketchCurves().Remove(curve);
        }

        // After removal, the index may point past the end of the list; it is clamped to the end of
        // the list. If the path was empty or missing, IndexOf gives -1 and the lines go at the end.
        if (index < 0 || index > GetLoop().GetSketchCurves().Count)
        {
            index = GetLoop().GetSketchCurves().Count;
        }

        // The start→closing line goes in first and the closing→end line right after it, so the two
        // run in order from start to end.
        GetLoop().GetSketchCurves().Insert(index, GetFirstCurve());
        GetLoop().GetSketchCurves().Insert(index + 1, GetLastCurve());
    }

    public bool IsSameLoop(SketchLoop other)
    {
        return ReferenceEquals(GetLoop(), other.GetLoop());
    }

    /// <summary>
    /// True when the Z of start direction × reversed other end direction is positive; for example,
    /// (1,0,0) × (0,1,0) gives Z = 1, so true.
    /// </summary>
    public bool IsClockwiseTo(SketchLoop other)
    {
        return GetStartDirection().CrossProduct(other.GetEndDirection().Negate()).Z > 0d;
    }

    /// <summary>
    /// Does nothing when merging with itself (reference equality) or when IsClockwiseTo is false;
    /// otherwise it removes the curves between the two loops.
    /// </summary>
    public void MergeWith(SketchLoop other)
    {
        if (this == other)
        {
            return;
        }

        if (!IsClockwiseTo(other))
        {
            return;
        }

        RemoveCurvesBetween(other);
    }

    private void RemoveCurvesBetween(SketchLoop other)
    {
        // Paths are computed before any curve is removed; then this loop's closing→end line, the
        // other loop's start→closing line and every curve on the first path go.
        var paths = GetLoop().GetPathsBetween(GetEndPoint(), other.GetStartPoint());
        GetLoop().GetSketchCurves().Remove(GetLastCurve());
        GetLoop().GetSketchCurves().Remove(other.GetFirstCurve());
        foreach (SketchCurve curve in paths.Item1)
        {
            GetLoop().GetSketchCurves().Remove(curve);
        }
    }

    /// <summary>
    /// Returns an invalid empty loop when even the nearest start lies beyond the limit; otherwise
    /// it grows outward from the nearest segment while start points stay within the limit.
    /// </summary>
    public SketchLoop TrimToDistance(double distance)
    {
        if (GetClosingDistance() > distance)
        {
            return CreateEmpty();
        }

        int closestIndex = GetSketchSegments().IndexOf(_closestSegment);
        int firstIndex = FindFirstIndexWithin(closestIndex, distance);
        int lastIndex = FindLastIndexWithin(closestIndex, distance);
        // Example: start distances 5,2,1,3,6 with a limit of 3 give indexes 1 to 3, so three
        // segments; a result with fewer than two segments is invalid.
        return new SketchLoop(GetSketchSegments().ToList().GetRange(firstIndex, lastIndex - firstIndex + 1).ToList(), _closingPoint);
    }

    /// <summary>
    /// The scan stops at the first start point beyond the limit, so segments past that point are
    /// left out even if they come back within range.
    /// </summary>
    private int FindLastIndexWithin(int startIndex, double distance)
    {
        for (int i = startIndex + 1; i < GetSketchSegments().Count; i++)
        {
            if (GetSketchSegments()[i].GetStartPoint().DistanceTo(_closingPoint) > distance)
            {
                return i - 1;
            }
        }

        return GetSketchSegments().Count - 1;
    }

    private int FindFirstIndexWithin(int startIndex, double distance)
    {
        for (int i = startIndex - 1; i > -1; i--)
        {
            if (GetSketchSegments()[i].GetStartPoint().DistanceTo(_closingPoint) > distance)
            {
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// An empty list takes the constructor's early return, so the result has IsValid false and no
    /// closing point.
    /// </summary>
    private SketchLoop CreateEmpty()
    {
        return new SketchLoop(new List<SplitLine2>(), null);
    }
}
