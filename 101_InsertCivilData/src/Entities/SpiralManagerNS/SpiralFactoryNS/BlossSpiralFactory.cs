/*
 * Produces 1001 points of a Bloss transition spiral by summing power series for x and y at evenly
 * spaced arc lengths s from 0 to the length. A1 and A2 are derived from radius and length, and
 * each series is summed term by term until a term falls below 1e-15. Radius and length come from
 * an XML node through the SpiralFactory base or from the second constructor, and a missing value
 * gives an empty list.
 */
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Xml;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;

internal class BlossSpiralFactory : SpiralFactory
{
  /// <summary>
  /// The length is only read when a radius was found, so a missing radius makes AreParamValid fail.
  /// </summary>
  public BlossSpiralFactory(XmlNode node) : base(node)
  {
    _radius = GetRadius();
    if (!_radius.HasValue)
    {
      return;
    }

    _length = GetLength();
  }

  public BlossSpiralFactory(double radius, double length)
  {
    _radius = radius;
    _length = length;
  }

  public override SpiralType SpiralType => SpiralType.Bloss;

  public override IList<XYZ> GetIniPoints()
  {
    List<XYZ> result = new();
    if (!AreParamValid())
    {
      return result;
    }

    int nParts = 1000;
    // These roots are chosen so that the series denominators reduce to 3·A1³ = R·L² and 4·A2⁴ =
    // 2·R·L³. For example, R = 500 and L = 100 give 5e6 and 1e9.
    double A1 = Math.Pow((_radius.Value * Math.Pow(_length.Value, 2)) / 3, 1.0/3.0);
    double A2 = Math.Pow((_radius.Value * Math.Pow(_length.Value, 3)) / 2, 1.0/4.0);
    // The loop runs nParts + 1 times, and the last s is set to the length exactly.
    for (int i = 0; i < nParts + 1; i++)
    {
      double s = i == nParts ? _length.Value : i * _length.Value / nParts;
      double x = CalculateX(s, A1, A2);
      double y = CalculateY(s, A1, A2);
      XYZ point = new XYZ(x, y, 0);
      result.Add(point);
    }

    return result;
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
  /// Adds outer terms i = 0, 1, … until one has magnitude below 1e-15. That last small term is
  /// still included in the returned sum.
  /// </summary>
  private double CalculateY(double s, double a1, double a2)
  {
    double sum = 0;
    int i = 0;
    while (true)
    {
      double add = CalculateYBlossAddPart(i, s, a1, a2);
      i++;
      if (Math.Abs(add) < 1.0E-15)
      {
        return sum + add;
      }

      sum += add;
    }
  }

  private double CalculateYBlossAddPart(int i, double s, double a1, double a2)
  {
    return Math.Pow(-1, i) / GetFactorial(2 * i + 1) *
      CalculateYBlossSecondAddPart(i, s, a1, a2);
  }

  /// <summary>
  /// Inner sum over r = 0 … 2i+1 of alternating, GetFactorial-weighted powers of s divided by their
  /// exponent. For i = 0, with GetFactorial of 0 and 1 equal to 1, it gives s⁴/(4RL²) − s⁵/(10RL³),
  /// which is 3L²/(20R) at s = L; for example, L = 100 and R = 500 give 3.
  /// </summary>
  private double CalculateYBlossSecondAddPart(int i, double s, double a1, double a2)
  {
    double sum = 0;
    for (int r = 0; r <= 2 * i + 1; r++)
    {
      double f1 = Math.Pow(-1, r) / (6 * i + r + 4);
      double f2 = GetFactorial(2 * i + 1) / (GetFactorial(r) * GetFactorial(2 * i + 1- r));
      double f3 = Math.Pow(s, 6 * i + r + 4) / (Math.Pow(3 * Math.Pow(a1, 3), 2 * i + 1 - r) * Math.Pow(4 * Math.Pow(a2, 4), r));
      sum += f1 * f2 * f3;
    }

    return sum;
  }

  /// <summary>
  /// Same stopping rule as CalculateY; the i = 0 term reduces to s, so x starts out close to the
  /// arc length.
  /// </summary>
  private double CalculateX(double s, double a1, double a2)
  {
    double sum = 0;
    int i = 0;
    while (true)
    {
      double add = CalculateXBlossAddPart(i, s, a1, a2);
      i++;
      if (Math.Abs(add) < 1.0E-15)
      {
        return sum + add;
      }

      sum += add;
    }
  }

  private double CalculateXBlossAddPart(int i, double s, double a1, double a2)
  {
    return Math.Pow(-1, i) / GetFactorial(2 * i) *
      CalculateXBlossSecondAddPart(i, s, a1, a2);
  }

  private double CalculateXBlossSecondAddPart(int i, double s, double a1, double a2)
  {
    double sum = 0;
    for (int r = 0; r <= 2 * i; r++)
    {
      double f1 = Math.Pow(-1, r) / (6 * i + r + 1);
      double f2 = GetFactorial(2 * i) / (GetFactorial(r) * GetFactorial(2 * i - r));
      double f3 = Math.Pow(s, 6 * i + r + 1) / (Math.Pow(3 * Math.Pow(a1, 3), 2 * i - r) * Math.Pow(4 * Math.Pow(a2, 4), r));
      sum += f1 * f2 * f3;
    }

    return sum;
  }
}
