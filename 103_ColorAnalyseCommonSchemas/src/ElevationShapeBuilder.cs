using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;

/// <summary>
/// Groups a source's triangles by elevation: each triangle is cut by the horizontal planes of the
/// ranges' start and end heights, and each piece goes to the range it lies in. The pieces of a
/// source are kept (by its name and link) from Prepare to Clear.
/// </summary>
internal sealed class ElevationShapeBuilder : LegendManager
{
    private Dictionary<string, Dictionary<EnvRangeElementNew, IList<SlopedFace>>> _groupedShapes;

    public override void Prepare()
    {
        _groupedShapes = new Dictionary<string, Dictionary<EnvRangeElementNew, IList<SlopedFace>>>();
    }

    public override void Clear()
    {
        _groupedShapes = null;
    }

    public override Dictionary<EnvRangeElementNew, IList<SlopedFace>> GroupFacesByElement(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> elements, AnalysisSource source)
    {
        var key = source.GetName() + source.GetUnit();
        if (_groupedShapes.TryGetValue(key, out var grouped) && elements.All(grouped.ContainsKey))
        {
            return grouped;
        }

        grouped = elements.ToDictionary(element => element, element => (IList<SlopedFace>)triangles.SelectMany(triangle => CutBetween(triangle, element)).ToList());
        _groupedShapes[key] = grouped;
        return grouped;
    }

    /// <summary>
    /// The part of the triangle between the range's start and end heights (an open end does not
    /// cut), fanned into triangles.
    /// </summary>
    private static IEnumerable<SlopedFace> CutBetween(MeshTriangle triangle, EnvRangeElementNew element)
    {
        var limit = element.RangeLimit;
        IList<XYZ> polygon = Enumerable.Range(0, 3).Select(i => triangle.get_Vertex(i)).ToList();
        var slope = GetSlope(polygon);
        if (limit.StartValue.HasValue)
        {
            polygon = Clip(polygon, limit.StartValue.Value, true);
        }

        if (limit.EndValue.HasValue)
        {
            polygon = Clip(polygon, limit.EndValue.Value, false);
        }

        for (var i = 1; i + 1 < polygon.Count; i++)
        {
            yield return new SlopedFace(new List<XYZ> { polygon[0], polygon[i], polygon[i + 1] }, slope);
        }
    }

    /// <summary>
    /// Keeps the part of the polygon above (or below) the horizontal plane at the height.
    /// </summary>
    private static IList<XYZ> Clip(IList<XYZ> polygon, double height, bool keepAbove)
    {
        var result = new List<XYZ>();
        for (var i = 0; i < polygon.Count; i++)
        {
            var current = polygon[i];
            var next = polygon[(i + 1) % polygon.Count];
            var currentInside = keepAbove ? current.Z >= height : current.Z <= height;
            var nextInside = keepAbove ? next.Z >= height : next.Z <= height;
            if (currentInside)
            {
                result.Add(current);
            }

            if (currentInside != nextInside)
            {
                var t = (height - current.Z) / (next.Z - current.Z);
                result.Add(current + (next - current) * t);
            }
        }

        return result;
    }

    /// <summary>
    /// Rise over run of the triangle's plane, as the slope grouping measures it.
    /// </summary>
    private static double GetSlope(IList<XYZ> vertices)
    {
        var normal = (vertices[2] - vertices[0]).CrossProduct(vertices[2] - vertices[1]);
        if (normal.IsZeroLength())
        {
            return 0;
        }

        normal = normal.Normalize();
        if (normal.DotProduct(XYZ.BasisZ) < 0)
        {
            normal = normal.Negate();
        }

        return Math.Tan(normal.AngleTo(XYZ.BasisZ));
    }
}
