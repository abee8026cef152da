using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// Holds one curve's end points, the distances to them along the curve, and an ordered pair of
/// lengths filled by OffsetByLength.
/// </summary>
internal sealed class CurveProfile
{
    /// <summary>
    /// Кривая
    /// </summary>
    public Autodesk.Revit.DB.Curve BaseCurve;

    /// <summary>
    /// Концы кривой в формате XYZ
    /// </summary>
    public IList<XYZ> Points = new List<XYZ>();

    /// <summary>
    /// Расстояние до начала и конца кривой
    /// </summary>
    public IList<double> Parameters = new List<double>();

    /// <summary>
    /// Расстояние до начала и конца кривой [start, end], отсортированные по-возрастанию
    /// </summary>
    public IList<double> SortedLengths = new List<double>();

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="curve">Исходная кривая</param>
    public CurveProfile(Curve curve)
    {
        BaseCurve = curve;
        var ps = Enumerable.Range(0, 2); // 0: начало кривой, 1: конец кривой
        // Координаты концов кривой
        Points = ps.Select(p => BaseCurve.GetEndPoint(p)).ToList();
        // Start is always 0 and end is the full length, so [0, Length] matches Points index by
        // index.
        Parameters = ps.Select(p => p == 0 ? 0 : BaseCurve.Length).ToList();
    }

    /// <summary>
    /// Узнать расстояние start, end, упорядоченные по возрастанию
    /// </summary>
    /// <param name="start">Начальная длина</param>
    /// <returns>Конечная длина</returns>
    public double OffsetByLength(double start)
    {
        // Конечная длина
        var end = start + BaseCurve.ApproximateLength;
        // Sorting keeps [min, max] even when start is negative or the length would reverse them;
        // start 5 with length 3 gives [5, 8].
        SortedLengths = new List<double>() { start, end }.OrderBy(x => x).ToList();
        var result = end;
        return result;
    }
}
