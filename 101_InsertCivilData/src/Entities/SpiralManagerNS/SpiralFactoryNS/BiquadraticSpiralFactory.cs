/*
 * Generates the points of a biquadratic transition spiral in its own frame. Curvature grows from
 * zero to 1/radius over the given length, the heading angle is its integral, and x and y are
 * integrals of the cosine and sine of that angle. Both integrals use the same adaptive midpoint
 * rule, so every point costs nested numeric integrations.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS
{
  internal class BiquadraticSpiralFactory : SpiralFactory
  {
    /// <summary>
    /// Radius and length come from the base class's XML reading; length is not read when radius is
    /// missing, so GetIniPoints then returns an empty list.
    /// </summary>
    public BiquadraticSpiralFactory(XmlNode xmlNode) : base(xmlNode)
    {
      _radius = GetRadius();
      if (!_radius.HasValue)
        return;
      _length = GetLength();
    }
    public BiquadraticSpiralFactory(double radius, double length) : base()
    {
      _radius = radius;
      if (!_radius.HasValue)
        return;
      _length = length;
    }

    public override SpiralType SpiralType => SpiralType.Biquadratic;

    private bool AreParamValid()
    {
      return _radius.HasValue && _length.HasValue;
    }

    public override IList<XYZ> GetIniPoints()
    {
      if (!AreParamValid())
        return new List<XYZ>();
      return CalculatePoints(_radius.Value, _length.Value, 100);
    }

    /// <summary>
    /// Returns partsCount + 1 points starting at the origin. Each step of length/partsCount along
    /// the arc adds the integrated x and y increments to the previous point, and the last step uses
    /// length itself to avoid rounding drift.
    /// </summary>
    private IList<XYZ> CalculatePoints(double radius, double length, int partsCount)
    {
      var result = new List<XYZ> { XYZ.Zero };

      var previousX = 0.0;
      var previousY = 0.0;
      var previousCalCL = 0.0;

      for (var i = 1; i < partsCount + 1; i++)
      {
        var currCalL = i == partsCount ? length : i * length / partsCount;
        var deltaX = CalculateDeltaValue(radius, length, currCalL, previousCalCL, CalculateXValue);
        var deltaY = CalculateDeltaValue(radius, length, currCalL, previousCalCL, CalculateYValue);

        var currentX = previousX + deltaX;
        var currentY = previousY + deltaY;

        result.Add(new XYZ(currentX, currentY, 0));
        previousX = currentX;
        previousY = currentY;
        previousCalCL = currCalL;
      }

      return result;
    }

    /// <summary>
    /// Midpoint rule over [prevL, currentL]. It starts with 50 parts and doubles them until two
    /// successive results differ by less than 1e-5 relative, or stops after the 11th pass (up to
    /// 51200 parts).
    /// </summary>
    private double CalculateDeltaValue(double radius, double length, double currentL, double prevL,
      Func<double, double, double, double> calculateFunk)
    {
      double val;
      var partsCount = 50;
      var prevVal = 0.0;
      int i;
      int counter = 0;
      do
      {
        val = 0;

        var partL = (currentL - prevL) / partsCount;
        for (i = 0; i < partsCount; i++)
        {
          var currL = prevL + partL * 0.5 + i * partL;
          val += partL * calculateFunk(currL, radius, length);
        }
        counter++;
        if (Math.Abs(val - prevVal) / val < 1e-5)
          return val;
        if (counter > 10)
          return val;
        prevVal = val;
        partsCount *= 2;
      } while (true);
    }

    private double CalculateXValue(double partL, double radius, double length)
    {
      return Math.Cos(CalculateTheta(partL, radius, length));
    }

    /// <summary>
    /// Heading angle at currentL, integrated from zero with the same adaptive rule.
    /// </summary>
    private double CalculateTheta(double currentL, double radius, double length)
    {
      double val;
      var partsCount = 50;
      var prevVal = 0.0;
      int i;
      int counter = 0;

      do
      {
        val = 0;

        var partL = currentL / partsCount;
        for (i = 0; i < partsCount; i++)
        {
          var currL =  partL * 0.5 + i * partL;
          val += partL * CalculateCurvature(currL, radius, length);
        }
        counter++;
        if (Math.Abs(val - prevVal) / val < 1e-5)
          return val;
        if (counter > 10)
          return val;
        prevVal = val;
        partsCount *= 2;
      } while (true);
    }

    /// <summary>
    /// Curvature is piecewise quadratic in arc length. With L = 100 and R = 200 it is 0 at s = 0,
    /// 2·50²/(200·100²) = 1/400 at s = 50 from both halves, and 1/200 at s = 100, so the two pieces
    /// meet continuously.
    /// </summary>
    private double CalculateCurvature(double currentL, double radius, double length)
    {
       if (currentL < length * 0.5)
          return CalculateCurvatureFirst(currentL, radius, length);
       return CCalculateCurvatureSecond(currentL, radius, length);
    }

    private double CCalculateCurvatureSecond(double currentL, double radius, double length)
    {
      return (4 * length * currentL - Math.Pow(length, 2) - 2 * Math.Pow(currentL, 2)) / (radius * Math.Pow(length, 2));
    }

    private double CalculateCurvatureFirst(double currentL, double radius, double length)
    {
      return 2 * Math.Pow(currentL, 2) / (radius * Math.Pow(length, 2));
    }

    private double CalculateYValue(double partL, double radius, double length)
    {
      return Math.Sin(CalculateTheta(partL, radius, length));
    }
  }
}
