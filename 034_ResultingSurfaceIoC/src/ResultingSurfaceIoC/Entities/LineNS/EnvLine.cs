/*
 * Models a 3D line over EnvPoint as either a bound segment between two points or an unbound
 * infinite line, given by an origin and a second point that fixes its direction. Init derives the
 * unit Direction, Length and a coarse Hash from the stored points, and runs in the constructor and
 * again in MakeBound. The Revit Line is built lazily and cached; MakeBound drops that cache.
 * Geometry operations (intersection, projection, offset, transform, reversal, scaling) return new
 * lines or points. Equality is checked either within a distance tolerance or by EnvPoint instance
 * identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
#pragma warning disable CS8524
namespace ResultingSurfaceIoC.Entities.LineNS
{
  // Line
  public class EnvLine : IRevitLine
  {
    /// <summary>
    /// For an unbound line this holds origin plus direction, a point that only fixes Direction;
    /// EndPoint hides it, but Clone, CreateOffset, CreateTransformed and Intersect read it
    /// directly.
    /// </summary>
    private EnvPoint? _endPoint;
    private EnvPoint? _startPoint;
    private Autodesk.Revit.DB.Line? _line;
    private EnvPoint? _direction;
    private double _length;
    private bool _isBound;
    /// <summary>
    /// Coarse key from the truncated X coordinates of both ends, used to reject bound-line
    /// comparisons quickly.
    /// </summary>
    private int _hash;
    private uint _id;

    #region Constructor
    public EnvLine(EnvPoint startPoint, EnvPoint endPoint)
      : this(startPoint, endPoint, isBound: true)
    {
    }

    public EnvLine(EnvPoint startPoint, EnvPoint endPoint, bool isBound)
    {
      IsBound = isBound;

      _endPoint = endPoint;
      _startPoint = startPoint;

      // Must run after both points are assigned, because Direction, Length and Hash are derived
      // from them.
      Init();
      Id = EnvIdHelper.GetInstance().GetId(PartKind.Lines);
    }
    #endregion

    /// <summary>
    /// Built on first access and then reused; it is null when the geometry is degenerate (see
    /// CreateUnBoundCurve and CreateBoundRevitLine).
    /// </summary>
    public Autodesk.Revit.DB.Line? Line => _line ??= CreateRevitCurve();

    public EnvPoint? EndPoint => !IsBound ? null : _endPoint;
    public EnvPoint? StartPoint => _startPoint;

    public EnvPoint? Direction
    {
      get => _direction;
      private set => _direction = value;
    }

    public double Length
    {
      get => !IsBound ? ThrowLengthError() : _length;
      private set => _length = value;
    }

    private double ThrowLengthError()
    {
      throw new Exception(Strings.Ex_required_a_bounded_line);
    }

    public bool IsBound
    {
      get => _isBound;
      private set => _isBound = value;
    }

    /// <summary>
    /// With isNormal the parameter is a fraction of Length (0 is the start, 1 the end); otherwise
    /// it is a distance along the unit Direction, so param 2 on a line of length 4 gives the
    /// midpoint.
    /// </summary>
    public EnvPoint? Evaluate(double param, bool isNormal)
    {
      if (!IsBound & isNormal)
      {
        ThrowLengthError();
      }

      EnvPoint? deviation = isNormal
        ? Direction * param * Length
        : Direction * param;
      return StartPoint + deviation;
    }

    public IRevitLine Clone()
    {
      // Uses _endPoint rather than EndPoint, because EndPoint is null for unbound lines and the
      // constructor needs the direction-defining point.
      return new EnvLine(StartPoint, _endPoint, IsBound);
    }

    /// <summary>
    /// The parameters are distances from the current StartPoint along Direction; the two evaluated
    /// points become the new ends, the cached Revit line is cleared, and Init recomputes the
    /// derived values.
    /// </summary>
    public void MakeBound(double param1, double param2)
    {
      IsBound = true;

      var p1 = Evaluate(param1, false);
      var p2 = Evaluate(param2, false);

      _startPoint = p1;
      _endPoint = p2;
      _line = null;

      Init();
    }
    /// <summary>
    /// Divides the evaluated point's distance from StartPoint by Length; for example, raw 2 on a
    /// line of length 4 gives 0.5.
    /// </summary>
    public double ComputeNormalizedParameter(double rawParam)
    {
      if (!IsBound) ThrowLengthError();
      return Evaluate(rawParam, false).DistanceTo(_startPoint) / Length;
    }

    public IRevitLine CreateOffset(double distance, EnvPoint referenceVector)
    {
      // Both points move by the same distance along the normalized Direction × referenceVector, so
      // the offset line stays parallel and keeps its boundedness.
      var crossVec = Direction.CrossProduct(referenceVector).Normalize();

      return new EnvLine(StartPoint + crossVec * distance, _endPoint + crossVec * distance, IsBound);
    }
    public int Hash
    {
      get => _hash;
      private set => _hash = value;
    }

    public bool AreSame(IRevitLine intersectionLine, double tolerance = 0.00001)
    {
      if (intersectionLine.IsBound != IsBound)
      {
        return false;
      }
      if (!IsBound)
      {
        return UnBoundEquality(intersectionLine, tolerance);
      }
      return BoundEquality(intersectionLine, tolerance);
    }
    private bool UnBoundEquality(IRevitLine other, double tolerance)
    {
      // An unbound line matches only with the same origin and the same direction, so a reversed
      // unbound line does not match.
      return StartPoint!.DistanceTo(other.StartPoint!) < tolerance &&
        Direction!.IsAlmostEqualTo(other.Direction!);
    }
    private bool BoundEquality(IRevitLine other, double tolerance)
    {
      // With tolerance 0.00001 the limit is 2: when two ends lie within tolerance, their truncated
      // X values can still differ by one each, so the two ends together can differ by 2.
      if (Math.Abs((long)Hash - other.Hash) > 2 * ((long)Math.Floor(tolerance) + 1))
      {
        return false;
      }

      // Matches in either orientation, so a segment and its reverse compare as the same.
      return (StartPoint!.DistanceTo(other.StartPoint!) < tolerance &&
        EndPoint!.DistanceTo(other.EndPoint!) < tolerance) ||
        (StartPoint.DistanceTo(other.EndPoint!) < tolerance &&
        EndPoint.DistanceTo(other.StartPoint!) < tolerance);
    }

    public bool AreSameByReference(IRevitLine intersectionLine)
    {
      if (intersectionLine.IsBound != IsBound)
      {
        return false;
      }
      if (!IsBound)
      {
        return UnBoundEqualityByReference(intersectionLine);
      }
      return BoundEqualityByReference(intersectionLine);
    }
    private bool UnBoundEqualityByReference(IRevitLine other)
    {
      // For unbound lines only the origin instance is compared.
      return ReferenceEquals(StartPoint, other.StartPoint);
    }
    private bool BoundEqualityByReference(IRevitLine? other)
    {
      if (other == null)
      {
        return false;
      }
      if (Hash != other.Hash)
      {
        return false;
      }
      return (ReferenceEquals(StartPoint, other.StartPoint) &&
        ReferenceEquals(EndPoint, other.EndPoint)) ||
        (ReferenceEquals(StartPoint, other.EndPoint) &&
        ReferenceEquals(EndPoint, other.StartPoint));
    }

    public uint Id
    {
      get => _id;
      set => _id = value;
    }


    /// <summary>
    /// Finds the closest points of the two lines. With v = p2 − p1 and cr = v1 × v2, t1 = ((v ×
    /// v2)·cr)/|cr|² and t2 = ((v × v1)·cr)/|cr|². The parameters are scaled by v1 and v2 (end
    /// minus start), so 0..1 spans a bound segment. Returns null for a non-EnvLine argument, for
    /// near-parallel lines, for a parameter outside a bound segment, or when the closest points are
    /// 1e-10 or more apart.
    /// </summary>
    public EnvPoint? Intersect(IRevitLine revitLine)
    {
      if (revitLine is not EnvLine intersectionLine)
      {
        return null;
      }

      var p1 = _startPoint!;
      var v1 = _endPoint! - _startPoint!;
      var p2 = intersectionLine._startPoint!;
      var v2 = intersectionLine._endPoint! - intersectionLine._startPoint!;

      if (!ValidateLinesDirection(v1, v2))
      {
        return null;
      }

      var v = p2 - p1;
      var cr = v1.CrossProduct(v2);

      var t1 = v.CrossProduct(v2).DotProduct(cr) / Math.Pow(cr.GetLength(), 2);
      // A parameter up to 1e-10 outside [0,1] is accepted and then clamped, so the point lands
      // exactly on the end.
      if (IsBound && !IsNormalizedParam(t1))
      {
        return null;
      }
      if (IsBound)
      {
        t1 = AlignParam(t1);
      }

      var t2 = v.CrossProduct(v1).DotProduct(cr) / Math.Pow(cr.GetLength(), 2);
      if (intersectionLine.IsBound && !IsNormalizedParam(t2))
      {
        return null;
      }
      if (intersectionLine.IsBound)
      {
        t2 = AlignParam(t2);
      }

      var ph1 = p1 + t1 * v1;
      var ph2 = p2 + t2 * v2;

      // Coinciding closest points mean the lines really cross; otherwise they are skew.
      if (ph1.DistanceTo(ph2) < 1e-10)
      {
        return ph1;
      }

      return null;
    }

    private double AlignParam(double param)
    {
      if (param > 1)
      {
        return 1;
      }
      if (param < 0)
      {
        return 0;
      }
      return param;
    }

    public IRevitLine CreateTransformed(EnvTransform transform)
    {
      return new EnvLine(transform.OfPoint(StartPoint), transform.OfPoint(_endPoint), IsBound);
    }

    /// <summary>
    /// Index 0 returns the start, 1 returns the end, and any other index returns null.
    /// </summary>
    public EnvPoint? GetEndPoint(int end)
    {
      if (!IsBound) ThrowLengthError();
      return end switch
      {
        1 => _endPoint,
        0 => _startPoint,
        _ => null
      };
    }

    public double GetEndParameter(int end)
    {
      if (!IsBound) ThrowLengthError();
      // Parameters are distances, so end 0 sits at 0 and every other index at Length.
      return end switch
      {
        0 => 0,
        _ => Length
      };
    }

    public (EnvPoint projectedPoint, double param) Project(EnvPoint point)
    {
      // param is the signed distance from StartPoint along the unit Direction. Bound lines clamp
      // to their ends and return 0 or Length; unbound lines project onto any point of the infinite
      // line.
      var param = (point - StartPoint).DotProduct(Direction);
      if (IsBound && param < 0)
      {
        return (StartPoint!, 0);
      }
      if (IsBound && param > Length)
      {
        return (EndPoint!, Length);
      }
      return (StartPoint + param * Direction!, param);
    }

    public double Distance(EnvPoint point)
    {
      return Project(point).Item1.DistanceTo(point);
    }

    public IList<EnvPoint?> Tessellate()
    {
      if (!IsBound) ThrowLengthError();
      return new List<EnvPoint?>() { StartPoint, EndPoint };
    }

    public IRevitLine CreateReversed()
    {
      if (!IsBound)
      {
        return CreateReversedUnbound();
      }
      else
      {
        return CreateReversedBound();
      }
    }

    private IRevitLine CreateReversedUnbound()
    {
      // Keeps the origin and flips the direction.
      return new EnvLine(StartPoint, StartPoint + Direction.Negate(), IsBound);
    }

    private IRevitLine CreateReversedBound()
    {
      // Swaps the ends.
      return new EnvLine(_endPoint, StartPoint, IsBound);
    }

    private bool IsNormalizedParam(double param)
    {
      // An open interval with 1e-10 of slack at each end.
      return param > -1e-10 && param < 1.0000000001;
    }

    private bool ValidateLinesDirection(EnvPoint v1, EnvPoint v2)
    {
      return v1.CrossProduct(v2).GetLength() > 1e-10;
    }

    private int ComputeHash()
    {
      // The sum is symmetric, so a reversed segment has the same hash, which the bound equality
      // checks rely on.
      return (int)_startPoint.X + (int)_endPoint.X;
    }

    private void Init()
    {
      Direction = (_endPoint - _startPoint).Normalize();
      Length = _startPoint.DistanceTo(_endPoint);
      Hash = ComputeHash();
    }

    private Autodesk.Revit.DB.Line? CreateRevitCurve()
    {
      return !IsBound ? CreateUnBoundCurve() : CreateBoundRevitLine();
    }

    private Autodesk.Revit.DB.Line? CreateUnBoundCurve()
    {
      // A zero direction yields null instead of a Revit line.
      return Direction!.IsZeroLength() ? null : Autodesk.Revit.DB.Line.CreateUnbound(StartPoint.ToXYZ(), Direction!.ToXYZ());
    }

    private Autodesk.Revit.DB.Line? CreateBoundRevitLine()
    {
      // Segments shorter than GlobalTolerance.RevitMinLineLength yield null instead of a Revit
      // line.
      return _startPoint.DistanceTo(_endPoint) < GlobalTolerance.RevitMinLineLength ? null :
        Autodesk.Revit.DB.Line.CreateBound(_startPoint.ToXYZ(), _endPoint.ToXYZ());
    }

    public static IRevitLine CreateUnbound(EnvPoint origin, EnvPoint direction)
    {
      // Stores origin + direction as the second point; the direction's length scales the Intersect
      // parameters, while Direction itself is normalized in Init.
      return new EnvLine(origin, origin + direction * 1, false);
    }

    public static EnvLine? operator *(EnvLine line, double multiplicator)
    {
      // Scales both ends about the coordinate origin; GetEndPoint throws for unbound lines. For
      // example, (1,0,0)-(2,0,0) × 0.5 gives (0.5,0,0)-(1,0,0). A result shorter than
      // GlobalTolerance.MinLineLength gives null, and the result is always bound.
      var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(p => p * multiplicator).ToList();
      if (endPoints[1].DistanceTo(endPoints[0]) < GlobalTolerance.MinLineLength)
      {
        return null;
      }
      return new EnvLine(endPoints[0], endPoints[1]);
    }

    public static EnvLine? operator *(double multiplicator, EnvLine line)
    {
      // Same as the operator above, with the scalar on the left.
      var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(l => multiplicator * l).ToList();
      if (endPoints[1].DistanceTo(endPoints[0]) < GlobalTolerance.MinLineLength)
      {
        return null;
      }
      return new EnvLine(endPoints[0], endPoints[1]);
    }
  }
}
