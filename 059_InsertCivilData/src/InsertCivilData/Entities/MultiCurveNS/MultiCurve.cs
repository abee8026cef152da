/*
 * Chains curves into one path addressed by distance from its start. Each CivilCurve pairs a curve
 * with a length, and the running totals of those lengths form the breakpoints; Evaluate and
 * GetTangentDirection clamp the distance, find the segment containing it and turn the remainder
 * into a curve parameter. IsValid also requires consecutive curves to touch.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.MultiCurveNS;

internal class CivilCurve
{
    public CivilCurve(Curve curve, double? length)
    {
        Curve = curve;
        Length = length.GetValueOrDefault();
    }

    public Curve Curve { get; }

    public double Length { get; }

    /// <summary>
    /// A null length becomes 0 and so counts as invalid.
    /// </summary>
    public bool IsValid()
    {
        return Math.Abs(Length) > 0.0000000001;
    }
}

internal class MultiCurve : IMultiCurve
{

    private readonly IList<Curve> _curves;
    private readonly IList<double> _params;

    public MultiCurve( IList<CivilCurve> curves, MultiCurveType type)
    {
        _curves = curves.Select(s => s.Curve).ToList();
        _params = InitParams(curves);
        Type = type;
    }
    public MultiCurveType Type { get; }

    /// <summary>
    /// Running totals from 0, one more than the number of curves: lengths 10 and 5 give [0, 10,
    /// 15].
    /// </summary>
    private IList<double> InitParams(IList<CivilCurve> civilCurves)
    {
        var result = new List<double>(){0};
        foreach (var c in civilCurves)
        {
            var last = result.Last();
            result.Add(c.Length + last);
        }

        return result;
    }
    
    public XYZ Evaluate(double param)
    {
        var finParam = AdjustParam(param);

        // The segment is the one before the first breakpoint beyond the distance: 12 in [0, 10,
        // 15] gives segment 1 with remainder 2. With no breakpoint beyond it, FirstOrDefault
        // yields index 0, so the result is -1, as it is for a distance before 0.
        var index = _params.Select((s, index) => (s, index)).FirstOrDefault(x => x.s > finParam).index - 1;
        if (index == -1)
            return null;

        var curve = _curves[index];
        if (curve == null)
            return null;

        if (curve is Arc arc)
        {
            var localParam = finParam - _params[index];
            // Arc parameters are angles, so the remaining distance is divided by the radius.
            var radian = localParam / arc.Radius;
            return curve.Evaluate(curve.GetEndParameter(0) + radian, false);
        }
        else
        {
            var localParam = finParam - _params[index];
            return curve.Evaluate(curve.GetEndParameter(0) + localParam, false);
        }
    }
    /// <summary>
    /// Distances within 0.001 of either end are pulled 0.00001 inside so the search finds a
    /// segment; Profile curves also clamp out-of-range distances, while Alignment ones give null.
    /// </summary>
    private double AdjustParam(double param)
    {
        if (Math.Abs(_params.First() - param) < 0.001)
        {
            return _params.First() + 0.00001;
        }
        else if (Math.Abs(_params.Last() - param) < 0.001)
        {
            return _params.Last() - 0.00001;
        }
        else if (Type.Equals(MultiCurveType.Profile) && param > _params.Last())
        {
            return _params.Last() - 0.00001;
        }
        else if (Type.Equals(MultiCurveType.Profile) && param < _params.First())
        {
            return _params.First() + 0.00001;
        }
        else
        {
            return param;
        }
    }

    public bool IsValid()
    {
        return _curves.Any(x => x != default) && IsValidCurveLoop();
    }

    public XYZ GetTangentDirection(double param)
    {
        var finParam = AdjustParam(param);
        var index = _params.Select((s, index) => (s, index)).FirstOrDefault(x => x.s > finParam).index - 1;
        if (index == -1)
            return null;
        var curve = _curves[index];
        if (curve == null)
            return null;

        if (curve is Arc arc)
        {
            var localParam = finParam - _params[index];
            var radian = localParam / arc.Radius;
            return curve.ComputeDerivatives(curve.GetEndParameter(0) + radian, false).BasisX.Normalize();

        }
        else
        {
            var localParam = finParam - _params[index];
            return curve.ComputeDerivatives(curve.GetEndParameter(0) + localParam, false).BasisX.Normalize();

        }
    }

    public IList<Curve> GetCurves() => _curves;

    /// <summary>
    /// A gap over 0.00001 between one curve's end and the next one's start fails the check; pairs
    /// involving a null curve are skipped.
    /// </summary>
    private bool IsValidCurveLoop()
    {
        for (var i = 0; i < _curves.Count - 1; i++)
        {
            var endPoint = _curves[i]?.GetEndPoint(1);
            if (endPoint == null) continue;
            var nextCurve = _curves[i + 1]?.GetEndPoint(0);
            if (nextCurve == null) continue;
            var isValidDistance = endPoint.DistanceTo(nextCurve) > 0.00001;
            if (isValidDistance)
                return false;
        }
        return true;
    }

    /// <summary>
    /// With no curves, IsValid returns false.
    /// </summary>
    public static IMultiCurve CreateInvalid() => 
        new MultiCurve(new List<CivilCurve>(), MultiCurveType.Alignment);
}
