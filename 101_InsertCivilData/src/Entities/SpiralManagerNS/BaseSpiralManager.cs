/*
 * Builds a transition spiral between two straight lines and the circular arc it leads into. The
 * lines are first rebased to meet at their intersection. CreateTransform then maps the geometry
 * into a local frame, where a factory generates the spiral, a Hermite spline is fitted through it,
 * and the arc centre is placed one radius along its end normal. Both are then mapped back to world
 * coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS
{
  internal class BaseSpiralManager
  {
    /// <summary>
    /// Keeps each line's endpoint that is farther from the intersection of the infinite lines. The
    /// result runs from the far end of lineIn to the intersection, then from the intersection to
    /// the far end of lineOut. With no intersection point, both results are null.
    /// </summary>
    protected (Line, Line) RebaseLines(Line lineIn, Line lineOut)
    {
      Line lineInUnbound = Line.CreateUnbound(lineIn.Origin, lineIn.Direction);
      Line lineOutUnbound = Line.CreateUnbound(lineOut.Origin, lineOut.Direction);
      var interPoint = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(lineInUnbound, lineOutUnbound).FirstOrDefault();
      if (interPoint == null)
        return (null, null);

      var ps = Enumerable.Range(0, 2).Select(lineIn.GetEndPoint).OrderBy(x => x.DistanceTo(interPoint)).LastOrDefault();
      var pe = Enumerable.Range(0, 2).Select(lineOut.GetEndPoint).OrderBy(x => x.DistanceTo(interPoint)).LastOrDefault();

      var lineInReborn = Line.CreateBound(ps, interPoint);
      var lineOutReborn = Line.CreateBound(interPoint, pe);

      return (lineInReborn, lineOutReborn);
    }

    /// <summary>
    /// Local frame with origin at lineIn's start, X along lineIn, and Y toward the end of lineOut
    /// within their shared plane (Z = X × that direction, Y = Z × X). The inverse is returned, so
    /// it maps world points into this frame.
    /// </summary>
    protected Transform CreateTransform(Line lineIn, Line lineOut)
    {
      var insP = lineIn.GetEndPoint(0);
      var inneP = lineIn.GetEndPoint(1);
      var outeP = lineOut.GetEndPoint(1);

      XYZ directionZ;
      var directionInX = (inneP - insP).Normalize();
      var directionOutX = (outeP - insP).Normalize();

      directionZ = directionInX.CrossProduct(directionOutX).Normalize();
      var directionY = directionZ.CrossProduct(directionInX);

      var transform = Transform.Identity;
      transform.Origin = insP;
      transform.BasisX = directionInX;
      transform.BasisY = directionY;
      transform.BasisZ = directionZ;

      return transform.Inverse;
    }

    protected (Curve, XYZ) GetSpiral(Line lineIn, Line lineOut, SpiralType spiralType, double length, double radius,
      bool check = false)
    {
      Curve spline;

      var transform = CreateTransform(lineIn, lineOut);
      var outLine = lineOut.CreateTransformed(transform) as Line;
      var spiralFactory = GetSpiralFactory(spiralType, length, radius);
      var iniPoints = spiralFactory.GetIniPoints();
      if (!iniPoints.Any())
        return (null, null);

      var mirroredPoints = MirrorPointsIfNeeded(iniPoints, outLine);

      spline = CreateSplineFromPoints(mirroredPoints);

      if (check && !IsValidCurve(spline))
        return (null, null);
      // BasisX and BasisY hold the first and second derivatives at the spline end; the second,
      // after its sign is corrected below, gives the direction to the arc centre.
      var transf = spline.ComputeDerivatives(spline.GetEndParameter(1), false);
      var tangentDirection = transf.BasisX;
      var normalDirection = transf.BasisY;

      var finalNormalDirection = GetFinalNormalDirection(tangentDirection, normalDirection);

      var center = spline.GetEndPoint(1) + finalNormalDirection.Normalize() * radius;

      return (spline.CreateTransformed(transform.Inverse), transform.Inverse.OfPoint(center));
    }

    private XYZ GetFinalNormalDirection(XYZ tangentDirection, XYZ normalDirection)
    {
      // The normal is flipped when its Y component and the tangent's have opposite signs or either
      // is zero.
      if (tangentDirection.Y * normalDirection.Y <= 0)
        return normalDirection.Negate();
      return normalDirection;
    }

    private Curve CreateSplineFromPoints(IList<XYZ> mirroredPoints)
    {
      return HermiteSpline.Create(mirroredPoints, false);
    }

    private IList<XYZ> MirrorPointsIfNeeded(IList<XYZ> iniPoints, Line lineOut)
    {
      // Reflection in the XZ plane negates every Y; it is applied only when the outgoing line does
      // not end on the +Y side.
      if (lineOut.GetEndPoint(1).Y > 0)
        return iniPoints.ToList();
      var planeOx = Plane.CreateByNormalAndOrigin(XYZ.BasisY, XYZ.Zero);
      var mirror = Transform.CreateReflection(planeOx);
      return iniPoints.Select(s => mirror.OfPoint(s)).ToList();
    }

    /// <summary>
    /// Factories take radius first, then length; any other SpiralType yields null.
    /// </summary>
    protected SpiralFactory GetSpiralFactory(SpiralType spiralType, double length, double radius)
    {
      switch (spiralType)
      {
        case SpiralType.Clothoid:
          return new ClothoidSpiralFactory(radius, length);
        case SpiralType.Bloss:
          return new BlossSpiralFactory(radius, length);
        case SpiralType.CubicParabola:
          return new CubicParabolaSpiralFactory(radius, length);
        case SpiralType.Sinusoid:
          return new SinusoidalSpiralFactory(radius, length);
        case SpiralType.SineHalfWave:
          return new SineHalfWaveSpiralFactory(radius, length);
        case SpiralType.JapaneseCubic:
          return new JapaneseCubicSpiralFactory(radius, length);
        case SpiralType.Biquadratic:
          return new BiquadraticSpiralFactory(radius, length);
        default:
          return null;
      }
    }

    protected bool IsValidCurve(Curve curve)
    {
      var startParameter = curve.GetEndParameter(0);
      var endParameter = curve.GetEndParameter(1);

      var n = 100;
      // 101 evenly spaced samples, both ends included.
      var step = (endParameter - startParameter) / n;

      for (var k = 0; k < n + 1; k++)
      {
        var currParam = startParameter + k * step;
        var transform = curve.ComputeDerivatives(currParam, false);
        var tangentCurve = transform.BasisX.Normalize();
        // X × t has a Z component equal to t.Y, so the curve fails wherever its unit tangent heads
        // toward -Y by more than 1e-5, e.g. a tangent of (0.995, -0.1, 0).
        var crossResult = XYZ.BasisX.CrossProduct(tangentCurve);
        if (crossResult.Z < -1e-5)
          return false;
      }

      return true;
    }

    protected Arc CreateArc(Curve newIn, Curve newOut, XYZ center, double radius)
    {
      var startPoint = newIn.GetEndPoint(1);
      var endPoint = newOut.GetEndPoint(1);
      var middlePoint = (startPoint + endPoint) * 0.5;
      // The chord midpoint is pushed out onto the circle about center, giving Arc.Create its third
      // point.
      var newMiddle = center + (middlePoint - center).Normalize() * radius;
      return Arc.Create(startPoint, endPoint, newMiddle);
    }
  }
}
