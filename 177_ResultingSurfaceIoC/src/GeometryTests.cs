/*
 * Checks that the env line type gives the same results as the Revit Line class. Each test builds a
 * Revit line and an env line from the same random points, runs one operation on both, and throws
 * an Exception when the results differ by 1e-10 or more. Run makes two passes of ten rounds each,
 * first with bound lines and then with unbound ones, and switches between them through the
 * _bIsBound flag that the line factories and several tests read. Tests that need ends, a length or
 * tessellation return early on the unbound pass. All random input comes from one
 * RandomPointFactory, and Run reports success only if no test threw.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using EnvPoint = ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint;
using RevitTransform = Autodesk.Revit.DB.Transform;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class GeometryTests : INamed
{
    /// <summary>
    /// Sole source of the random points and fractions that the Get methods hand out to every test.
    /// </summary>
    private readonly RandomPointFactory _consecutiveLines;

    /// <summary>
    /// True during the bound pass; the line-pair factories read it to choose bound or unbound
    /// lines, and the tests that need ends read it to skip themselves.
    /// </summary>
    private bool _bIsBound;

    public GeometryTests()
    {
        _consecutiveLines = new RandomPointFactory();
        _bIsBound = true;
    }
    
    public string Name => "ConsecutiveLinesTest";

    StatusMessage INamed.Execute() => Run();


    public StatusMessage Run()
    {
        // Pass 0 uses bound lines; after it the flag is cleared, so pass 1 uses unbound lines. The
        // flag is never set back to true, so a later call to Run starts with unbound lines.
        for (var ii = 0; ii < 2; ++ii)
        {
            RunInternal();
            _bIsBound = false;
        }
        
        // Reached only when no test threw, because any mismatch leaves Run as an exception.
        return StatusMessage.CreateSucceeded();
    }
    
    #region TesCases

    private void RunInternal()
    {
        // Ten rounds, each with fresh random input, since every test draws its own line pair.
        for (var ii = 0; ii < 10; ++ii)
        {
            EqualLength();
            
            // Evaluate(true) returns early on the unbound pass, while Evaluate(false) runs on both
            // passes.
            Evaluate(true);
            Evaluate(false);
            
            CloneEquality();
            MakeBoundConsistency();
            NormalizedParameterConsistency();
            CreateOffsetConsistency();
            IntersectionConsistency();
            IntersectionWithDifferentDirectionConsistency();
            CreateTransformedConsistency();
            LocalCoordinatesConsistency();
            EndPointsConsistency();
            ProjectionConsistency();
            DistanceConsistency();
            TessellateEquality();
            CreateReversedConsistency();
        }
    }

    private void IntersectionWithDifferentDirectionConsistency()
    {
        // The lines here come from RandomXyFlat points, unlike the RandomXyz points used by
        // GetLinePair.
        var firstPair = GetLinePairWithDifferentDirection();
        var firstRevitLine = firstPair.Item1;
        var firstEnvLine = firstPair.Item2;
        var secondPair = GetLinePairWithDifferentDirection();
        var secondRevitLine = secondPair.Item1;
        var secondEnvLine = secondPair.Item2;
        
        // Only the first Revit intersection point is compared, and FirstOrDefault gives null when
        // there is none.
        var revitIntersectionPoint = CurveExtensions.IntersectPoints(firstRevitLine, secondRevitLine).FirstOrDefault();
        var envIntersectionPoint = firstEnvLine.Intersect(secondEnvLine);
        
        // When neither side finds an intersection, the two sides agree.
        if (revitIntersectionPoint == null && envIntersectionPoint == null)
        {
            return;    
        }
        
        if (revitIntersectionPoint == null || envIntersectionPoint == null)
        {
            throw new Exception("Exactly one of the lines didn't intersect.");
        }
        
        // When both sides find a point, the points must match on each axis within 1e-10.
        if (!IsEqual(revitIntersectionPoint, envIntersectionPoint))
        {
            throw new Exception("Exactly one of the lines didn't intersect.");
        }   
    }

    private void IntersectionConsistency()
    {
        var firstPair = GetLinePair();
        var firstRevitLine = firstPair.Item1;
        var firstEnvLine = firstPair.Item2;
        var secondPair = GetLinePair();
        var secondRevitLine = secondPair.Item1;
        var secondEnvLine = secondPair.Item2;
        
        // This is the same check as the different-direction test, but it uses lines from
        // GetLinePair.
        var revitIntersectionPoint = CurveExtensions.IntersectPoints(firstRevitLine, secondRevitLine).FirstOrDefault();
        var envIntersectionPoint = firstEnvLine.Intersect(secondEnvLine);
        
        if (revitIntersectionPoint == null && envIntersectionPoint == null)
        {
            return;    
        }
        
        if (revitIntersectionPoint == null || envIntersectionPoint == null)
        {
            throw new Exception("Exactly one of the lines didn't intersect.");
        }
        
        if (!IsEqual(revitIntersectionPoint, envIntersectionPoint))
        {
            throw new Exception("Exactly one of the lines didn't intersect.");
        }   
    }

    private void CreateReversedConsistency()
    {
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        var revitReversed = revitLine.CreateReversed() as Line;
        var envReversed = envLine.CreateReversed();
        
        // Bound results must share both end points, and unbound ones must share origin and
        // normalized direction.
        if (!IsEqual(revitReversed, envReversed))
        {
            throw new Exception("Reversed lines are not the same.");
        }
    }
    
    private void TessellateEquality()
    {
        // Tessellation is compared only for bound lines.
        if (!_bIsBound)
        {
            return;
        }
        
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        var revitTessellated = revitLine.Tessellate();
        var envTessellated = envLine.Tessellate();
        
        // The counts must match before the points are compared index by index, in order.
        if (revitTessellated.Count != envTessellated.Count)
        {
            throw new Exception("Tessellated lines have different number of points.");
        }
        
        for (var ii = 0; ii < revitTessellated.Count; ++ii)
        {
            if (!IsEqual(revitTessellated[ii], envTessellated[ii]))
            {
                throw new Exception("Tessellated lines have different number of points.");
            }
        }
    }
    
    private void ProjectionConsistency()
    {
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;
        var origin = GetOrigin();
        var envOrigin = origin.ToEnvPoint();

        var revitResult = revitLine.Project(origin);
        // The env side returns a tuple of point and parameter, and both must agree with the Revit
        // IntersectionResult.
        var envResult = envLine.Project(envOrigin);
        
        if (!IsEqual(revitResult.XYZPoint, envResult.Item1))
        {
            throw new Exception("Projection points are not the same.");
        }
        
        if (!(Math.Abs(revitResult.Parameter - envResult.Item2) < 1e-10))
        {
            throw new Exception("Projection points are not the same.");
        }
    }
    
    private void DistanceConsistency()
    {
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;
        var origin = GetOrigin();

        var envOrigin = origin.ToEnvPoint();
        // The Revit distance is taken as the distance from the projected point to the origin, for
        // comparison with envLine.Distance.
        var revitDistance = revitLine.Project(origin).XYZPoint.DistanceTo(origin);
        
        var envDistance = envLine.Distance(envOrigin);
        
        if (!(Math.Abs(revitDistance - envDistance) < 1e-10))
        {
            throw new Exception("Projection points are not the same.");
        }
    }
    
    private void EndPointsConsistency()
    {
        if (!_bIsBound)
        {
            return;
        }
        
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        // Indices 0 and 1 select the start and end parameter, and each must match within 1e-10.
        if (!(Math.Abs(revitLine.GetEndParameter(0) - envLine.GetEndParameter(0)) < 1e-10))
        {
            throw new Exception("End points are not the same.");
        }

        if (!(Math.Abs(revitLine.GetEndParameter(1) - envLine.GetEndParameter(1)) < 1e-10))
        {
            throw new Exception("End points are not the same.");
        }
    }
    
    private void LocalCoordinatesConsistency()
    {
        if (!_bIsBound)
        {
            return;
        }
        
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;
        
        // Both end points, at index 0 and 1, are compared per axis.
        if (!IsEqual(revitLine.GetEndPoint(0), envLine.GetEndPoint(0)))
        {
            throw new Exception("End points are not the same.");
        }

        if (!IsEqual(revitLine.GetEndPoint(1), envLine.GetEndPoint(1)))
        {
            throw new Exception("End points are not the same.");
        }
    }
    
    private void CreateTransformedConsistency()
    {
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        var trasnlationVector = GetOrigin();
        var value = GetDoubleValue();

        // The translation is a random point scaled by a random fraction; converting the same Revit
        // transform with ToEnvTransform moves both lines by the same vector.
        var revitTransform = RevitTransform.CreateTranslation(trasnlationVector * value);
        var envTransform = revitTransform.ToEnvTransform();
        
        
        var revitTranslatedLine = revitLine.CreateTransformed(revitTransform) as Line;
        var envTranslatedLine = envLine.CreateTransformed(envTransform);
        
        if (!IsEqual(revitTranslatedLine, envTranslatedLine))
        {
            throw new Exception("Transformed lines are not the same.");
        }
    }
    
    private void CreateOffsetConsistency()
    {
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        var offset = GetDoubleValue();
        var normal = GetOrigin();
        
        // Both lines are offset by the same random distance along the same random normal.
        var revitOffsetLine = revitLine.CreateOffset(offset, normal) as Line;
        var envOffsetLine = envLine.CreateOffset(offset, normal.ToEnvPoint());
        
        if (!IsEqual(revitOffsetLine, envOffsetLine))
        {
            throw new Exception("Offset lines are not the same.");
        }
    }
    
    private void NormalizedParameterConsistency()
    {
        if (!_bIsBound)
        {
            return;
        }
        
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        var endPoint = GetDoubleValue();
        
        // The same random raw parameter goes unchanged to both lines, and only the normalized
        // results are compared.
        var revitValue = revitLine.ComputeNormalizedParameter(endPoint);
        var envValue = envLine.ComputeNormalizedParameter(endPoint);

        if (!(Math.Abs(revitValue - envValue) < 1e-10))
        {
            throw new Exception("Normalized parameter are not the same");    
        }
    }
    
    private void MakeBoundConsistency()
    {
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        var param1 = GetDoubleValue();
        // SomethingNot keeps the second value more than the threshold away from the first. Min and
        // Max then order the two, so with 0.7 and 0.2 the bound becomes start 0.2 and end 0.7.
        var param2 = SomethingNot(param1);

        var start = Math.Min(param1, param2);
        var end = Math.Max(param1, param2);
        
        // MakeBound changes each line in place, and the pair is then compared as bound lines.
        revitLine.MakeBound(start, end);
        envLine.MakeBound(start, end);
        
        if (!IsEqual(revitLine, envLine))
        {
            throw new Exception("Clone is not correct.");
        }
    }
    
    private double SomethingNot(double param1)
    {
        double param2;
        do
        {
            // Redraws until the gap exceeds 0.0032808398950131233: with param1 = 0.5, a draw of
            // 0.501 is rejected and 0.6 is accepted.
            param2 = GetDoubleValue();
        } while (!(Math.Abs(param2 - param1) > 0.0032808398950131233));

        return param2;
    }
    
    private void CloneEquality()
    {
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        // Revit Clone returns a Curve, which is cast back to Line for IsEqual.
        var revitClone = revitLine.Clone() as Line;
        var envClone = envLine.Clone();
        
        if (!IsEqual(revitClone, envClone))
        {
            throw new Exception("Clone is not correct.");
        }
    }
    
    private bool IsEqual(Line a, IRevitLine b)
    {
        // A bound line never equals an unbound one, whatever their geometry.
        if (a.IsBound != b.IsBound)
        {
            return false;
        }
        
        if (!a.IsBound)
        {
            return IsEqualUnbound(a, b);
        }
        
        return IsEqualBound(a, b);
    }
    
    private bool IsEqualUnbound(Line a, IRevitLine b)
    {
        // For unbound lines, Origin is compared against StartPoint, and directions are compared
        // after Normalize, so vectors of different length but the same sense match.
        return IsEqual(a.Origin, b.StartPoint) && IsEqual(a.Direction.Normalize(), b.Direction.Normalize());
    }
    
    private bool IsEqualBound(Line a, IRevitLine b)
    {
        // For bound lines, both end points are compared in the same order, so a reversed copy does
        // not match.
        return   IsEqual(a.GetEndPoint(0), b.GetEndPoint(0))
              && IsEqual(a.GetEndPoint(1), b.GetEndPoint(1));
    }
    
    private void Evaluate(bool extendBounds)
    {
        // Evaluating with extendBounds true runs only on the bound pass, while the false case runs
        // for both kinds of line.
        if (extendBounds && !_bIsBound)
        {
            return;
        }
        
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        var parameter = GetDoubleValue();
        var revitEvaluated = revitLine.Evaluate(parameter, extendBounds);
        var envEvaluated = envLine.Evaluate(parameter, extendBounds);

        var isEqual = IsEqual(revitEvaluated, envEvaluated);
        // Puts "!" before "extendBounds" in the message when extendBounds is false.
        var extendBoundsString = extendBounds ? string.Empty : "!";
        
        if (!isEqual)
        {
            throw new Exception("Evaluated lines are revitLine: " + extendBoundsString + "extendBounds -> but envLine equals.");
        }
    }
    
    private bool IsEqual(XYZ a, EnvPoint b)
    {
        // This is a per-axis absolute check: (1, 2, 3) and (1, 2, 3 + 5e-11) match, while a Z of 3
        // + 2e-10 does not.
        return Math.Abs(a.X - b.X) < 1e-10
            && Math.Abs(a.Y - b.Y) < 1e-10
            && Math.Abs(a.Z - b.Z) < 1e-10;
    }
    
    private void EqualLength()
    {
        if (!_bIsBound)
        {
            return;
        }
        
        var pair = GetLinePair();
        var revitLine = pair.Item1;
        var envLine = pair.Item2;

        // Length is compared only for bound lines.
        if (!(Math.Abs(revitLine.Length - envLine.Length) < 1e-10))
        {
            throw new Exception("Lengths are different.");
        }
    }
    
    #endregion
    

    #region GetMethods
    
    private XYZ GetOrigin()
    {
        // The same random point source serves line ends, translation vectors, offset normals and
        // projection targets.
        return _consecutiveLines.RandomXyz();
    }
    
    private XYZ GetNormal()
    {
        // Supplies points from RandomXyFlat, used only for the different-direction line pairs.
        return _consecutiveLines.RandomXyFlat();
    }
    
    private double GetDoubleValue()
    {
        // One random fraction source feeds parameters, offsets, scale factors and bounds.
        return _consecutiveLines.NextFraction();
    }
    
    private (Line, EnvLine) GetLinePair() 
    {
        var p1 = GetOrigin();
        // The second point is kept more than the threshold away from the first, so the two points
        // never coincide.
        var p2 = GetNotEqualPoint(p1);
        var p1env = p1.ToEnvPoint();
        var p2env = p2.ToEnvPoint();

        // On the unbound pass, p2 is the second argument of Line.CreateUnbound, which Revit takes
        // as the direction, and the env side gets the same two points through
        // EnvLine.CreateUnbound.
        return _bIsBound
            ? (Line.CreateBound(p1, p2), new EnvLine(p1env, p2env))
            : (Line.CreateUnbound(p1, p2), EnvLine.CreateUnbound(p1env, p2env) as EnvLine);
    } 
    
    private XYZ GetNotEqualPoint(XYZ p)
    {
        XYZ result;
        do
        {
            // Redraws while the distance is not greater than the threshold, so equal or closer
            // points are drawn again.
            result = GetOrigin();
        } while (!(p.DistanceTo(result) > 0.0032808398950131233));

        return result;
    }
    
    private (Line, EnvLine) GetLinePairWithDifferentDirection() 
    {
        var p1 = GetNormal();
        var p2 = GetNotEqualDirection(p1);
        var p1env = p1.ToEnvPoint();
        var p2env = p2.ToEnvPoint();
        
        return _bIsBound
            ? (Line.CreateBound(p1, p2), new EnvLine(p1env, p2env))
            : (Line.CreateUnbound(p1, p2), EnvLine.CreateUnbound(p1env, p2env) as EnvLine);
    }
    
    private XYZ GetNotEqualDirection(XYZ p)
    {
        XYZ result;
        do
        {
            // Draws from RandomXyFlat under the same distance rule as GetNotEqualPoint.
            result = GetNormal();
        } while (!(p.DistanceTo(result) > 0.0032808398950131233));

        return result;
    }


    #endregion


    /// <summary>
    /// Left empty because the class holds no resources to release.
    /// </summary>
    public void Dispose()
    {
    }
}
