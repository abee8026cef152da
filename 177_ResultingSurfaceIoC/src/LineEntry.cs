using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// One boundary line with the triangles built around it (the triangle builders store it in the session; the corner
/// adjuster reads the points at the line's end from it, to join the next line's triangles to them).
/// </summary>
internal sealed class LineEntry
{
    private readonly IRevitLine _line;

    private readonly IList<ITriangle> _triangles;

    public LineEntry(IRevitLine line, IList<ITriangle> triangles)
    {
        _line = line;
        _triangles = triangles;
    }

    public IRevitLine CentralLine() => _line;

    /// <summary>The triangles around the line.</summary>
    public IList<ITriangle> hba() => _triangles;

    /// <summary>The bottom strip's point beside the line's end (the strip's inner edge; null when there is none).</summary>
    public EnvPoint emi() => EndPointOf(TriType.Bottom, LinePoints());

    /// <summary>The bottom strip's point beside the line's end, where the strip meets the slope.</summary>
    public EnvPoint haz() => EndPointOf(TriType.Bottom, LinePoints());

    /// <summary>The slope's top point at the line's end.</summary>
    public EnvPoint emh() => EndPointOf(TriType.Slope, PointsOf(TriType.Bottom).Concat(LinePoints()).ToList());

    private IList<EnvPoint> LinePoints() => Enumerable.Range(0, 2).Select(_line.GetEndPoint).ToList();

    private IList<EnvPoint> PointsOf(TriType type) =>
        _triangles.Where(t => t.Type == type).SelectMany(t => t.Points).ToList();

    /// <summary>
    /// Of the points of the triangles of the type that are not among the known ones, the one nearest the line's end.
    /// </summary>
    private EnvPoint EndPointOf(TriType type, IList<EnvPoint> known)
    {
        var end = _line.GetEndPoint(1);
        return PointsOf(type)
            .Where(p => !known.Any(k => k.DistanceTo(p) < 1e-6))
            .OrderBy(p => p.DistanceTo(end))
            .FirstOrDefault();
    }
}
