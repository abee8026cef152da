/*
 * Produces point lists for a sine half-wave transition spiral in a local XY frame starting at the
 * origin, using radius and length read from an XML node through the SpiralFactory base or passed
 * in directly. GetIniPoints first shrinks the length to the spiral's x-extent with a closed form,
 * then steps x evenly and gets y from a closed-form function of t = x / totalX. If either
 * parameter is missing, the list is empty.
 */
using InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Xml;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace InsertCivilData.Entities.SpiralManagerNS;

internal class SineHalfWaveSpiralFactory : SpiralFactory
{
  /// <summary>
  /// The radius is only read when a length was found; otherwise the length stays without a value
  /// and GetIniPoints returns no points.
  /// </summary>
  public SineHalfWaveSpiralFactory(XmlNode xmlNode) : base(xmlNode)
  {
    _length = GetLength();
    if (!_length.HasValue)
    {
      return;
    }

    _radius = GetRadius();
  }

  public SineHalfWaveSpiralFactory(double radius, double length)
  {
    _radius = radius;
    _length = length;
  }

  public override SpiralType SpiralType => SpiralType.SineHalfWave;

  public override IList<XYZ> GetIniPoints()
  {
    if (!AreParametersValid())
    {
      return new List<XYZ>();
    }

    var totalX = CalculateTotalX(_length.Value, _radius.Value);

    List<XYZ> points = new() { XYZ.Zero };
    // 100 steps after the origin give 101 points. The last x is set to totalX exactly, so rounding
    // in deltaX × 100 can't leave it short.
    int nParts = 100;
    double deltaX = totalX / nParts;
    double x;
    for (int i = 0; i < nParts; i++)
    {
      x = i == nParts - 1 ? totalX : deltaX * (i + 1);
      double t = x / totalX;
      double y = CalculateY(t, _radius.Value, totalX);
      points.Add(new XYZ(x, y, 0));
    }

    return points;
  }

  private bool AreParametersValid()
  {
    if (!_radius.HasValue || !_length.HasValue)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// y = totalX²/R · (a²/4 − (1 − cos πa)/(2π²)), which is 0 at a = 0. At a = 1 it is totalX²/R ·
  /// (1/4 − 1/π²).
  /// </summary>
  private double CalculateY(double a, double radius, double totalX)
  {
    double factor = Math.Pow(totalX, 2) / radius;
    double positiveBeforeSin = 0.25 * Math.Pow(a, 2);
    double negative = 1 - Math.Cos(a * Math.PI);
    double positiveAfter = 2 * Math.Pow(Math.PI, 2);
    return factor * (positiveBeforeSin - (negative / positiveAfter));
  }

  /// <summary>
  /// totalX = L − (2π² − 9)/(48π²) · L³/R². For example, L = 100 and R = 500 give a factor of about
  /// 0.02267 × 4, so totalX ≈ 99.909.
  /// </summary>
  private double CalculateTotalX(double length, double radius)
  {
    double positive = 2 * Math.Pow(Math.PI, 2) - 9;
    double factor = positive / (48 * Math.Pow(Math.PI, 2));
    double positiveBeforeFactor = Math.Pow(length, 3);
    double positiveAfterFactor = Math.Pow(radius, 2);
    return length - factor * positiveBeforeFactor / positiveAfterFactor;
  }
}
