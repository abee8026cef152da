using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The face's place among the other faces (which faces it lies in and which lie in it, its level counted from the
/// outermost: the connectivity resolver sets them), and its inside: a point is inside when a ray from it crosses the
/// face's loops an odd number of times (in plan), so a loop within a loop is a hole.
/// </summary>
internal sealed partial class SurfaceLoop
{
    private readonly HashSet<SurfaceLoop> enclosingLoops = new HashSet<SurfaceLoop>();

    private readonly HashSet<SurfaceLoop> enclosedLoops = new HashSet<SurfaceLoop>();

    private IList<SurfaceLoop> childLoops = new List<SurfaceLoop>();

    private int? level;

    private IList<ITriangle> triangles;

    public IList<IRevitLine> Lines => GetAllLines();

    /// <summary>The triangles of the last Triangulate (none before it).</summary>
    public IList<ITriangle> Triangles => triangles ?? new List<ITriangle>();

    public IList<IRevitLine> GetAllLines() => GetLoops().SelectMany(loop => loop).ToList();

    public IList<EnvPoint> GetLoopPoints() => GetAllLines().Select(line => line.StartPoint).ToList();

    public void SetState(int state) => level = state;

    public bool HasState() => level.HasValue;

    /// <summary>A face of odd level lies in a face of the level above: it is that face's hole.</summary>
    public bool IsFinalState() => level.HasValue && level.Value % 2 == 1;

    public IList<SurfaceLoop> ChildLoops => childLoops;

    public void SetChildLoops(IList<SurfaceLoop> children) => childLoops = children;

    public void AddEnclosedLoop(SurfaceLoop loop) => enclosedLoops.Add(loop);

    public void AddEnclosingLoop(SurfaceLoop loop) => enclosingLoops.Add(loop);

    public void RemoveEnclosingLoop(SurfaceLoop loop) => enclosingLoops.Remove(loop);

    public bool HasEnclosingLoops() => enclosingLoops.Any();

    public bool IsEnclosedBy(SurfaceLoop loop) => enclosingLoops.Contains(loop);

    public bool IsEnclosing(SurfaceLoop loop) => enclosedLoops.Contains(loop);

    public bool ContainsLine(IRevitLine line) => GetAllLines().Any(own => own.AreSame(line, 1e-05));

    public bool HasSameLines(SurfaceLoop other) =>
        GetAllLines().Count == other.GetAllLines().Count && GetAllLines().All(other.ContainsLine);

    public IRevitLine FindSharedLine(SurfaceLoop other) => GetAllLines().FirstOrDefault(other.ContainsLine);

    public bool Contains(EnvPoint point) => ContainsPoint(point);

    public bool IsPointInside(EnvPoint point) => ContainsPoint(point);

    public bool ContainsPoint(EnvPoint point)
    {
        var inside = false;
        foreach (var line in GetAllLines())
        {
            EnvPoint a = line.StartPoint, b = line.EndPoint;
            if (a.Y > point.Y != b.Y > point.Y &&
                point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                inside = !inside;
        }
        return inside;
    }

    /// <summary>The centre of the face's largest triangle: a point inside the face (null for a face of no area).</summary>
    public EnvPoint GetCenterPoint(Document doc)
    {
        var largest = Triangulate(doc).OrderByDescending(t => t.Area).FirstOrDefault();
        return largest == null
            ? null
            : new EnvPoint(largest.Points.Average(p => p.X), largest.Points.Average(p => p.Y), largest.Points.Average(p => p.Z));
    }

    /// <summary>Each loop cut in triangles by ear clipping; the triangles of holes (centre not inside) are left out.</summary>
    public IList<ITriangle> Triangulate(Document doc)
    {
        var triangulator = new EarClippingTriangulator(doc);
        triangles = GetLoops()
            .Where(loop => loop.Count >= 3)
            .SelectMany(loop => triangulator.TriangulateLines(loop))
            .Where(t => ContainsPoint(new EnvPoint(t.Points.Average(p => p.X), t.Points.Average(p => p.Y), 0)))
            .ToList();
        return triangles;
    }

    /// <summary>Draws the face's lines as model lines.</summary>
    public void CreateModelElement(Document doc) => new GeometryHelpers().CreateLineElements(doc, GetAllLines());
}
