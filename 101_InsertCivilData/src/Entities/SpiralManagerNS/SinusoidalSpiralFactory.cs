/*
 * Produces points for a sinusoidal transition spiral by integrating cos θ and sin θ of the heading
 * θ(s) along the arc length. The length is cut into 100 equal pieces. Each piece's x and y
 * increments come from an adaptive midpoint-rule integration and are added to the previous point.
 * Radius and length come from an XML node through the SpiralFactory base or from the second
 * constructor, and a missing value gives an empty list.
 */
using InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Xml;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace InsertCivilData.Entities.SpiralManagerNS;

internal class SinusoidalSpiralFactory : SpiralFactory
{
  /// <summary>
  /// The length is only read when a radius was found, so a missing radius leaves both checks in
  /// AreParamValid failing.
  /// </summary>
  public SinusoidalSpiralFactory(XmlNode node) : base(node)
  {
    _radius = GetRadius();
    if (!_radius.HasValue)
    {
      return;
    }

    _length = GetLength();
  }

  public SinusoidalSpiralFactory(double radius, double length)
  {
    _radius = radius;
    _length = length;
  }

  public override SpiralType SpiralType => SpiralType.Sinusoid;

  public override IList<XYZ> GetIniPoints()
  {
    if (!AreParamValid())
    {
      return new List<XYZ>();
    }

    return CalculatePoints(_radius.Value, _length.Value, 100);
  }

  private bool AreParamValid()
  {
    if (!_radius.HasValue || !_length.HasValue)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Points accumulate: each new point is the previous one plus the integrated increment over
  /// [prevL, currentL]. The last station is set to length exactly, giving partsCount + 1 points.
  /// </summary>
  private IList<XYZ> CalculatePoints(double radius, double length, int partsCount)
  {
    List<XYZ> result = new() { XYZ.Zero };
    double xPrev = 0;
    double yPrev = 0;
    double prevL = 0;
    for (int i = 1; i < partsCount + 1; i++)
    {
      double currentL = i == partsCount ? length : i * length / partsCount;
      double deltaX = CalculateDeltaValue(radius, length, currentL, prevL, CalculateXValue);
      double deltaY = CalculateDeltaValue(radius, length, currentL, prevL, CalculateYValue);
      double x = xPrev + deltaX;
      double y = yPrev + deltaY;
      result.Add(new XYZ(x, y, 0));
      xPrev = x;
      yPrev = y;
      prevL = currentL;
    }

    return result;
  }

  /// <summary>
  /// Midpoint rule on 50 subintervals, doubling the count on each pass until the relative change
  /// from the last pass is below 1e-10, or until 51 passes. The first pass compares against zero,
  /// so it normally can't stop there.
  /// </summary>
  private double CalculateDeltaValue(double radius,
    double length, double currentL, double prevL, Func<double, double, double, double> calculateFunk)
  {
    int nParts = 50;
    double sum;
    int nRecalcs = 0;
    double prevResult = 0;
    while (true)
    {
      sum = 0;
      double partLength = (currentL - prevL) / nParts;
      for (int i = 0; i < nParts; i++)
      {
        double partL = prevL + (partLength * 0.5) + (i * partLength);
        sum += partLength * calculateFunk(partL, radius, length);
      }

      nRecalcs++;
      if (Math.Abs(sum - prevResult) / sum < 1e-10)
      {
        return sum;
      }

      if (nRecalcs > 50)
      {
        return sum;
      }

      prevResult = sum;
      nParts *= 2;
    }
  }

  private double CalculateXValue(double partL, double radius, double length)
  {
    return Math.Cos(CalculateTheta(partL, radius, length));
  }

  private double CalculateYValue(double partL, double radius, double length)
  {
    return Math.Sin(CalculateTheta(partL, radius, length));
  }

  /// <summary>
  /// θ(s) = s²/(2RL) + L/(4π²R) · (cos(2πs/L) − 1). This is 0 at s = 0 and L/(2R) at s = L; for
  /// example, L = 100 and R = 500 give 0.1 rad.
  /// </summary>
  private double CalculateTheta(double partL, double radius, double length)
  {
    return Math.Pow(partL, 2) / (2 * radius * length) +
      (length / (4 * Math.Pow(Math.PI, 2) * radius) * (Math.Cos((2 * Math.PI * partL) / length) - 1));
  }
}
