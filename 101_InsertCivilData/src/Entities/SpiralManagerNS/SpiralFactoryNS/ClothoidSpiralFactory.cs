/*
 * Produces 101 points of a clothoid transition spiral from radius and length, read from an XML
 * node through the SpiralFactory base or passed in directly. At each station s it forms t =
 * s²/(2A²) with A² = R·L, sums series for x/s and y/s in t, and scales the pair by s. A missing
 * parameter, or any NaN or infinite coordinate, gives an empty list.
 */
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Xml;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;

internal class ClothoidSpiralFactory : SpiralFactory
{
  public ClothoidSpiralFactory(XmlNode node) : base(node)
  {
    // The length is only read when a radius was found, so a missing radius leaves AreParamValid
    // false.
    _radius = GetRadius();
    if (!_radius.HasValue)
    {
      return;
    }

    _length = GetLength();
  }

  public ClothoidSpiralFactory(double radius, double length)
  {
    _radius = radius;
    _length = length;
  }

  public override SpiralType SpiralType => SpiralType.Clothoid;

  public override IList<XYZ> GetIniPoints()
  {
    List<XYZ> result = new();
    if (!AreParamValid())
    {
      return new List<XYZ>();
    }

    int nParts = 100;
    double A = Math.Sqrt(_length.Value * _radius.Value);
    for (int i = 0; i < nParts + 1; i++)
    {
      double s = i == nParts ? _length.Value : i * _length.Value / nParts;
      // For example, L = 100 and R = 500 give A² = 50000, so at s = L, t = 10000/100000 = 0.1.
      double t = (Math.Pow(s, 2)) / (2 * (Math.Pow(A, 2)));
      double x = GetX(t);
      // One NaN or infinite value discards every point already computed, not just the bad one.
      if (!IsValidValue(x))
      {
        return new List<XYZ>();
      }
      double y = GetY(t);
      if (!IsValidValue(y))
      {
        return new List<XYZ>();
      }

      // The series give x/s and y/s, so the multiplication scales them to real coordinates. At t =
      // 0.1 and s = 100 this gives about (99.9, 3.33).
      XYZ point = new XYZ(x, y, 0) * s;
      result.Add(point);
    }

    return result;
  }

  private bool IsValidValue(double value)
  {
    return !Double.IsNaN(value) && !Double.IsInfinity(value);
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
  /// y/s = t/3 − t³/(3!·7) + t⁵/(5!·11) − …, with at most 100 further terms. It stops before adding
  /// the first term below 1e-15, unlike the Bloss series, which add that term.
  /// </summary>
  private double GetY(double t)
  {
    double result = t / 3;
    double d = 1.0E-15;
    int i;
    for (i = 0; i < 100; i++)
    {
      int k = (i + 1) * 2 + 1;
      int i3 = 7 + 4 * i;
      double f1 = Math.Pow(t, k);
      double f2 = GetFactorial(k);
      double dRay = Math.Pow(-1, i + 1) * f1 / (f2 * i3);
      if (Math.Abs(dRay) < d)
      {
        return result;
      }

      result += dRay;
    }

    return result;
  }

  /// <summary>
  /// x/s = 1 − t²/(2!·5) + t⁴/(4!·9) − …, with the same cap and stopping rule as GetY; at t = 0.1
  /// the first correction is −0.001.
  /// </summary>
  private double GetX(double t)
  {
    double result = 1;
    double d = 1.0E-15;
    int i;
    for (i = 0; i < 100; i++)
    {
      int k = (i + 1) * 2;
      int i3 = 5 + 4 * i;
      double f1 = Math.Pow(t, k);
      double f2 = GetFactorial(k);
      double dRay = Math.Pow(-1, i + 1) * f1 / (f2 * i3);
      if (Math.Abs(dRay) < d)
      {
        return result;
      }

      result += dRay;
    }

    return result;
  }
}
