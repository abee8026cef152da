/*
 * Generates points of the cubic curve y = x³/(6·radius·totalX) for x from 0 to totalX. When totalX
 * is not supplied, it is found by bisection so that a Hermite spline through the points has the
 * requested length.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS
{
  internal class JapaneseCubicSpiralFactory : SpiralFactory
  {
    /// <summary>
    /// Only the XML constructor sets this; when it is null, GetIniPoints solves for it.
    /// </summary>
    private readonly double? _totalX;

    public JapaneseCubicSpiralFactory(XmlNode xmlNode) : base(xmlNode)
    {
      _radius = GetRadius();
      if (!_radius.HasValue)
        return;
      _length = GetLength();
      _totalX = GetTotalX();
    }

    public JapaneseCubicSpiralFactory(double radius, double length) : base()
    {
      _radius = radius;
      _length = length;

    }

    public override SpiralType SpiralType => SpiralType.JapaneseCubic;

    public override IList<XYZ> GetIniPoints()
    {
      if (!AreParametersValid())
        return new List<XYZ>();

      if (!_totalX.HasValue)
      {
        return CalculatePointWithTotalXCalculation(_radius, _length.Value);
      }

      return CalculatePoints(_totalX, _radius);
    }

    /// <summary>
    /// Bisects totalX within 0.8 to 1.2 times length. For example, length 100 first tries 100; a
    /// spline longer than 100 lowers the upper bound to 100, and the next try is 90. An empty list
    /// results if the spline cannot be built or 99 tries pass without matching length to within
    /// 1e-10.
    /// </summary>
    private IList<XYZ> CalculatePointWithTotalXCalculation(double? radius, double length)
    {
      var minTotalX = length * 0.8;
      var maxTotalX = length*1.2;
      var counter = 0;
      do
      {
        counter++;
        if (counter == 100)
          break;
        var currentTotalX = (minTotalX + maxTotalX) * 0.5;
        var calculatePoints = CalculatePoints(currentTotalX, radius);

        var spline = CreateSpline(calculatePoints);
        if (spline == null)
          return new List<XYZ>();
        var totalLength = spline.Length;
        if (Math.Abs(totalLength - length)<1e-10)
          return calculatePoints;
        if (totalLength > length)
          maxTotalX = currentTotalX;
        else
          minTotalX = currentTotalX;
      } while (true);

      return new List<XYZ>();
    }

    private Curve CreateSpline(IList<XYZ> calculatePoints)
    {
      try
      {
        return HermiteSpline.Create(calculatePoints, false);
      }
      catch
      {
        return null;
      }
    }

    private IList<XYZ> CalculatePoints(double? totalX, double? radius)
    {
      var result = new List<XYZ>();

      var n = 100;

      for (var i = 0; i < n + 1; i++)
      {
        // Gives 101 points at even x steps; the last uses totalX itself.
        var x = i == n ? totalX.Value : i * totalX.Value / n;
        var y = 1.0 / (6.0 * radius.Value * totalX.Value) * Math.Pow(x, 3);
        var xyz = new XYZ(x, y, 0);
        result.Add(xyz);
      }

      return result;
    }

    private bool AreParametersValid()
    {
      return _radius.HasValue;
    }
  }
}
