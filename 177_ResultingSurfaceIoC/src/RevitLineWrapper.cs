/*
 * Adapts a host Line to IRevitLine: the constructor and MakeBound cache its end points, unit
 * direction and length as EnvPoint values, and the remaining members mostly forward to the host
 * line and convert the results back. Operations that yield a new curve (Clone, CreateOffset,
 * CreateTransformed, CreateReversed) wrap that curve in a fresh wrapper, which draws a new id from
 * the shared line counter. Two equality tests exist: AreSame compares geometry within a tolerance,
 * while AreSameByReference compares the cached end point objects by reference after a quick hash
 * check.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class RevitLineWrapper:IRevitLine
{
    private readonly Line _line;
    private readonly int hash;
    private readonly uint id;

    /// <summary>
    /// Wraps a host line: its ends, direction and length are read at once; the hash is the same as EnvLine's (the
    /// whole parts of the two ends' X), and the id is the next line id.
    /// </summary>
    public RevitLineWrapper(Line line)
    {
        _line = line;
        // Must run before the hash line, because the hash reads StartPoint and EndPoint.
        setHelperProperties();
        // The casts truncate toward zero, so ends at X 2.7 and 5.1 give 2 + 5 = 7; swapping the
        // ends gives the same sum, so a reversed line keeps the same hash.
        hash = (int)StartPoint.X + (int)EndPoint.X;
        // Every construction, including those made by Clone, CreateOffset, CreateTransformed and
        // CreateReversed, takes a new id.
        id = DependencyContainer.GetCounter().GetCounter(CounterType.Line);
    }

    public Line Line => _line;

    public EnvPoint EndPoint { get; private set; }

    public EnvPoint StartPoint { get; private set; }

    public EnvPoint Direction { get; private set; }

    public double Length { get; private set; }

    public EnvPoint Evaluate(double param, bool normalized)
    {
        // With normalized set to true, 0 maps to the start and 1 to the end; otherwise param is in
        // the host line's own parameter range.
        return _line.Evaluate(param, normalized).ToEnvPoint();
    }

    public IRevitLine Clone()
    {
        return new RevitLineWrapper(_line.Clone() as Line);
    }

    public void MakeBound(double param0, double param1)
    {
        _line.MakeBound(param0, param1);
        // New bounds move the ends and change the length, so the cached properties are refreshed;
        // Hash and Id keep their construction values.
        setHelperProperties();
    }

    public double ComputeNormalizedParameter(double parameter)
    {
        return _line.ComputeNormalizedParameter(parameter);
    }
    public IRevitLine CreateOffset(double amount, EnvPoint normal)
    {
        return new RevitLineWrapper(_line.CreateOffset(amount, normal.ToXYZ()) as Line);
    }

    /// <summary>
    /// Bound lines are the same when their ends match in either order; unbound ones when they start at the same point
    /// in the same direction.
    /// </summary>
    public bool AreSame(IRevitLine otherLine, double tolerance = 1e-05)
    {
        // A bound and an unbound line are never the same.
        if (otherLine.IsBound != IsBound)
            return false;
        if (!IsBound)
            return StartPoint.DistanceTo(otherLine.StartPoint) < tolerance && Direction.IsAlmostEqualTo(otherLine.Direction);
        // For example (0,0,0)-(10,0,0) and (10,0,0)-(0,0,0) fail the first clause but pass the
        // second.
        return StartPoint.DistanceTo(otherLine.StartPoint) < tolerance && EndPoint.DistanceTo(otherLine.EndPoint) < tolerance ||
               StartPoint.DistanceTo(otherLine.EndPoint) < tolerance && EndPoint.DistanceTo(otherLine.StartPoint) < tolerance;
    }
    public int Hash => hash;

    public uint Id => id;

    public bool AreSameByReference(IRevitLine otherLine)
    {
        if (otherLine is null)
            return false;
        // Equal hashes are needed but not enough, so this is only a cheap early rejection.
        if (Hash != otherLine.Hash)
            return false;
        // Matches only when both lines hold the very same EnvPoint instances; equal but separately
        // created points do not count.
        if (ReferenceEquals(StartPoint, otherLine.StartPoint) && ReferenceEquals(EndPoint, otherLine.EndPoint))
            return true;
        if (ReferenceEquals(StartPoint, otherLine.EndPoint) && ReferenceEquals(EndPoint, otherLine.StartPoint))
            return true;
        return false;
    }

    public bool IsBound => _line.IsBound;

    private void setHelperProperties()
    {
        StartPoint = _line.GetEndPoint(0).ToEnvPoint();
        EndPoint = _line.GetEndPoint(1).ToEnvPoint();
        // Normalized so that direction comparisons in AreSame do not depend on line length.
        Direction = _line.Direction.Normalize().ToEnvPoint();
        Length = _line.Length;
    }

    public EnvPoint Intersect(IRevitLine other)
    {
        if (other.Line == null || _line == null)
            return null;
        // Only the first intersection point is used; with none the method returns null.
        var intersectionPoint = CurveExtensions.IntersectPoints(_line, other.Line).FirstOrDefault();
        if (intersectionPoint == null)
            return null;
        return intersectionPoint.ToEnvPoint();
    }

    public IRevitLine CreateTransformed(EnvTransform transform)
    {
        return new RevitLineWrapper(_line.CreateTransformed(transform.ToTransform()) as Line);
    }

    public EnvPoint GetEndPoint(int index)
    {
        return _line.GetEndPoint(index).ToEnvPoint();
    }

    public double GetEndParameter(int index)
    {
        return _line.GetEndParameter(index);
    }

    public (EnvPoint Point, double Param) Project(EnvPoint point)
    {
        var projectionXYZ = _line.Project(point.ToXYZ());
        return (projectionXYZ.XYZPoint.ToEnvPoint(), projectionXYZ.Parameter);
    }

    public double Distance(EnvPoint point)
    {
        return _line.Distance(point.ToXYZ());
    }

    public IList<EnvPoint> Tessellate()
    {
        return _line.Tessellate().Select(x => x.ToEnvPoint()).ToList();
    }

    public IRevitLine CreateReversed()
    {
        return new RevitLineWrapper(_line.CreateReversed() as Line);
    }
}
