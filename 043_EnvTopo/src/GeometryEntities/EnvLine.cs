/*
 * Models a straight 3D line, either a finite segment or an infinite line, on EnvPoint vectors and
 * mirrors it as a Revit Line. Every constructor and MakeBound go through CalculateProperties,
 * which derives Direction, Hash, the Revit Line and Length from the two stored points, so these
 * stay consistent with _startPoint and _endPoint. An unbound line keeps its origin in _startPoint
 * and the origin plus a direction in _endPoint. Members that need a finite extent throw when
 * IsBound is false. Comparison, intersection, projection and transformation return new values or
 * new lines; only MakeBound changes an existing instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;

namespace EnvTopo.GeometryEntities
{
    public class EnvLine
    {
        private const double Tolerance = 1e-10;

        private EnvPoint _endPoint;

        private EnvPoint _startPoint;

        private const double MinLineLength = 1e-10;

        private double _length;

        public Autodesk.Revit.DB.Line Line { get; private set; }

        /// <summary>
        /// Unbound lines hide the stored second point, because it only encodes the direction.
        /// </summary>
        public EnvPoint EndPoint => IsBound ? _endPoint : null;

        public EnvPoint StartPoint => _startPoint;

        public EnvPoint Direction { get; private set; }

        public double Length
        {
            get
            {
                // The conditional needs a double in both branches, so the throwing helper is
                // declared to return double even though it never returns.
                return IsBound ? _length : ThrowUnboundException();
            }
            private set
            {
                _length = value;
            }
        }

        private double ThrowUnboundException()
        {
            throw new Exception("");
        }

        public bool IsBound { get; private set; }

        /// <summary>
        /// With isNormal true, param is a fraction of the segment: on a line of length 10, param
        /// 0.3 gives the point 3 units from StartPoint. With isNormal false, param is a distance in
        /// model units along the unit Direction, which also works on unbound lines.
        /// </summary>
        public EnvPoint Evaluate(double param, bool isNormal)
        {
            if (!IsBound && isNormal)
            {
                ThrowUnboundException();
            }
            
            EnvPoint v = isNormal ? Direction * param * Length : Direction * param; 
            
            return StartPoint + v;
        }

        public EnvLine Clone()
        {
            return new EnvLine(StartPoint, _endPoint, IsBound);
        }

        /// <summary>
        /// IsBound must be true before CalculateProperties runs, so that a bound Revit line is
        /// built. Both params are read as raw distances from the old start, so MakeBound(2, 7) on
        /// any line yields a segment of length 5.
        /// </summary>
        public void MakeBound(double param1, double param2)
        {
            IsBound = true;

            EnvPoint p1 = Evaluate(param1, false);
            EnvPoint p2 = Evaluate(param2, false);

            _startPoint = p1;
            _endPoint = p2;

            CalculateProperties();
        }

        public double ComputeNormalizedParameter(double rawParam)
        {
            if (!IsBound)
            {
                ThrowUnboundException();
            }

            // The result is the distance of the raw point from the start divided by Length. On a
            // length-10 line, raw 5 gives 0.5; because distance has no sign, raw -5 also gives
            // 0.5.
            return Evaluate(rawParam, false).DistanceTo(_startPoint) / Length;
        }

        public EnvLine CreateOffset(double distance, EnvPoint referenceVector)
        {
            // The shift is perpendicular to both Direction and referenceVector. With Direction
            // (1,0,0), reference (0,0,1) and distance 2, both ends move by (0,-2,0).
            EnvPoint translation = Direction.CrossProduct(referenceVector).Normalize();

            return new EnvLine(StartPoint + (translation * distance), _endPoint + (translation * distance), IsBound);
        }

        public int Hash { get; private set; }

        public bool AreSame(EnvLine intersectionLine, double tolerance = 1e-5)
        {
            // A bound line never matches an unbound one, even if they lie along the same path.
            if (intersectionLine.IsBound != IsBound) return false;

            return !IsBound ? AreSameUnbound(intersectionLine, tolerance) : AreSameBound(intersectionLine, tolerance);
        }

        private bool AreSameUnbound(EnvLine intersectionLine, double tolerance)
        {
            // Unbound lines match only when their origins coincide and their directions agree, so
            // two origins on the same infinite line do not match.
            return StartPoint.DistanceTo(intersectionLine.StartPoint) < tolerance && Direction.IsAlmostEqualTo(intersectionLine.Direction);
        }

        private bool AreSameBound(EnvLine intersectionLine, double tolerance)
        {
            // Hash adds the truncated X of both ends, so it is the same for a segment and its
            // reverse. This lets the reversed-ends check below still be reached.
            if (Hash != intersectionLine.Hash) return false;

            if (StartPoint.DistanceTo(intersectionLine.StartPoint) < tolerance && EndPoint.DistanceTo(intersectionLine.EndPoint) < tolerance)
            {
                return true;
            }

            if (StartPoint.DistanceTo(intersectionLine.EndPoint) < tolerance)
            {
                return EndPoint.DistanceTo(intersectionLine.StartPoint) < tolerance;
            }

            return false;

        }

        public bool AreSameByReference(EnvLine intersectionLine)
        {
            if (intersectionLine.IsBound != IsBound)
            {
                return false;
            }

            return !IsBound ? AreSameByReferenceUnbound(intersectionLine) : AreSameByReferenceBound(intersectionLine);
        }

        private bool AreSameByReferenceUnbound(EnvLine intersectionLine)
        {
            // Unlike AreSame, these checks use EnvPoint's == operator rather than a distance
            // tolerance.
            return StartPoint == intersectionLine.StartPoint;
        }

        private bool AreSameByReferenceBound(EnvLine intersectionLine)
        {
            if (intersectionLine == null) return false;

            if (Hash != intersectionLine.Hash) return false;

            if (StartPoint == intersectionLine.StartPoint && EndPoint == intersectionLine.EndPoint)
            {
                return true;
            }

            if (StartPoint == intersectionLine.EndPoint)
            {
                return EndPoint == intersectionLine.StartPoint;
            }

            return false;
        }

        public EnvPoint Intersect(EnvLine revitLine)
        {
            if (revitLine == null) return null;

            EnvLine envLine = revitLine;

            EnvPoint originOfThis = StartPoint;
            
            // r and s are the spans of the two lines, the stored end minus the start. For an
            // unbound line this is the direction given at creation, so its parameter is in
            // multiples of that vector.
            EnvPoint r = _endPoint - StartPoint;
            double numerator , denominator;
            EnvPoint intersectionPoint;
            
            EnvPoint u = envLine.StartPoint;
            EnvPoint s = envLine._endPoint - envLine.StartPoint;

            // Parallel or degenerate spans, where the length of r × s is at most 1e-6, give no
            // single intersection, and the method returns null.
            if (!AreIntersecting(r,s))
            {
                return null;
            }
            
            // Solving start + t·r = u + w·s gives t = ((u−start)×s)·(r×s)/|r×s|² and w =
            // ((u−start)×r)·(r×s)/|r×s|², computed as param1 and param2 below.
            EnvPoint qp = u - originOfThis; 
            EnvPoint v = qp.CrossProduct(s);
            EnvPoint directionsCross = r.CrossProduct(s);
            
            denominator = Math.Pow(directionsCross.GetLength(),2);

            numerator = v.DotProduct(directionsCross);

            double param1 = numerator / denominator;

            // For a segment, the parameter must lie strictly inside 0 to 1, so a hit exactly at an
            // endpoint is rejected here.
            if (IsBound)
            {
                if (!AreBetweenZeroAndOne(param1))
                {
                    return null;
                }
            }

            if (IsBound)
            {
                param1 = AdjustToZeroOrOne(param1);
            }

            numerator = qp.CrossProduct(r).DotProduct(directionsCross);
            double param2 = numerator / denominator;

            if (envLine.IsBound)
            {
                if (!AreBetweenZeroAndOne(param2))
                {
                    return null;
                }
            }

            if (envLine.IsBound)
            {
                param2 = AdjustToZeroOrOne(param2);
            }

            intersectionPoint = originOfThis + param1 * r;
            EnvPoint intersectionPoint2 = u + param2 * s;

            // In 3D, non-parallel lines can still miss each other. The two computed points agree
            // only when the lines actually meet, within 1e-6.
            if (!(intersectionPoint.DistanceTo(intersectionPoint2) < 1e-6))
            {
                return null;
            }

            return intersectionPoint;
        }

        private double AdjustToZeroOrOne(double d)
        {
            if (d > 1)
            {
                return 1;
            }

            if (d < 0)
            {
                return 0;
            }

            return d;
        }

        public EnvLine CreateTransformed(EnvTransform transform)
        {
            return new EnvLine(transform.OfPoint(StartPoint), transform.OfPoint(_endPoint), IsBound);
        }

        public EnvPoint GetEndPoint(int end)
        {
            if (!IsBound)
            {
                ThrowUnboundException();
            }
            

            // 0 selects the start, 1 the end, and any other index gives null.
            return end != 0 ? (end == 1) ? _endPoint : null : _startPoint;
        }

        public double GetEndParameter(int end)
        {
            
            if (!IsBound)
                ThrowUnboundException();
            
            // End parameters are distances, matching Project and Evaluate with isNormal false: 0
            // at the start and Length at the end.
            return end == 0 ? 0 : Length;
            
        }

        public (EnvPoint result, double resultParam) Project(EnvPoint point)
        {
            // param is the signed distance along the unit Direction. For a segment from (0,0,0) to
            // (10,0,0), the point (12,3,0) gives 12, which exceeds Length, so the result is
            // clamped to EndPoint with parameter 10.
            double param = (point - StartPoint).DotProduct(Direction);

            if (IsBound && param < 0)
            {
                return (StartPoint, 0);
            }

            if (IsBound && param > Length)
            {
                return (EndPoint, Length);
            }

            return (StartPoint + param * Direction, param);
        }

        public double Distance(EnvPoint point)
        {
            // The distance is measured to the clamped projection, so for a segment the nearest end
            // is used beyond its extent.
            return Project(point).result.DistanceTo(point);
        }

        public IList<EnvPoint> Tessellate()
        {
            if (!IsBound)
            {
                ThrowUnboundException();
            }

            return new List<EnvPoint> { StartPoint, EndPoint };
        }

        public EnvLine CreateReversed()
        {
            return !IsBound ? ReverseUnboundLine() : ReverseBoundLine();
        }

        private EnvLine ReverseUnboundLine()
        {
            // The origin stays the same and the second point moves one Direction step backwards,
            // which flips the direction.
            return new EnvLine(StartPoint, StartPoint + Direction.Negate(), IsBound);
        }

        private EnvLine ReverseBoundLine()
        {
            return new EnvLine(_endPoint, StartPoint, IsBound);
        }

        private bool AreBetweenZeroAndOne(double d)
        {
            if (!(d > 0))
            {
                return false;
            }

            return d < 1;
        }


        private bool AreIntersecting(EnvPoint r, EnvPoint s)
        {
            return r.CrossProduct(s).GetLength() > 1e-6;
        }

        public EnvLine(EnvPoint startPoint, EnvPoint endPoint)
            : this(startPoint, endPoint, true)
        {
        }

        private EnvLine(EnvPoint startPoint, EnvPoint endPoint, bool isBound)
        {
            IsBound = isBound;

            _startPoint = startPoint;
            _endPoint = endPoint;            

            CalculateProperties();
        }

        private int CalculateHash()
        {
            // Truncating X makes nearby lines share a hash only when their X coordinates fall on
            // the same integer parts, so this is a fast pre-filter for the tolerance checks.
            return (int)_startPoint.X + (int)_endPoint.X;
        }

        private void CalculateProperties()
        {
            // For a line built by CreateUnbound, _length becomes the magnitude of the given
            // direction vector, while Direction is its unit version.
            Direction = (_endPoint - _startPoint).Normalize();
            Hash = CalculateHash();

            Line = TryToCreateLine();

            Length = _startPoint.DistanceTo(_endPoint);
        }

        private Autodesk.Revit.DB.Line TryToCreateLine()
        {
            return !IsBound ? TryToCreateUnBoundLine() : TryToCreateBoundLine();
        }

        private Autodesk.Revit.DB.Line TryToCreateUnBoundLine()
        {
            return !Direction.IsZeroLength() ? Autodesk.Revit.DB.Line.CreateUnbound(StartPoint.ToXYZ(), Direction.ToXYZ()) : null;
        }

        private Autodesk.Revit.DB.Line TryToCreateBoundLine()
        {
            // Ends closer than 1e-6 produce a null Line instead of a call to Revit's CreateBound.
            return _startPoint.DistanceTo(_endPoint) >= 1e-6 ? Autodesk.Revit.DB.Line.CreateBound(_startPoint.ToXYZ(), _endPoint.ToXYZ()) : null;
        }

        public static EnvLine CreateUnbound(EnvPoint origin, EnvPoint direction)
        {
            // The direction is stored as a second point, so Direction and Length are derived from
            // it like those of a segment.
            return new EnvLine(origin, origin + direction * 1, isBound: false);
        }

        public static EnvLine operator *(EnvLine line, double multiplicator)
        {
            // Each end point is scaled about the coordinate origin, and list[0] and list[1] hold
            // the scaled start and end. A result shorter than 1e-6 yields null rather than a
            // degenerate line.
            List<EnvPoint> list = (from s in Enumerable.Range(0, 3).Select(line.GetEndPoint)
                select s * multiplicator).ToList();
            if (list[1].DistanceTo(list[0]) < 1e-6)
            {
                return null;
            }

            return new EnvLine(list[0], list[1]);
        }

        public static EnvLine operator *(double multiplicator, EnvLine line)
        {
            // The same scaling as the other operator, so multiplication works in either operand
            // order.
            List<EnvPoint> list = (from s in Enumerable.Range(0, 3).Select(line.GetEndPoint)
                                   select s * multiplicator).ToList();
            if (list[1].DistanceTo(list[0]) < 1e-6)
            {
                return null;
            }

            return new EnvLine(list[0], list[1]);
        }
    }
}
