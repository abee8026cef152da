/*
 * Holds a 2D region as Clipper paths built from point loops, with collinear points removed and Z
 * dropped. SetNext subtracts another region from it under the even-odd fill rule. The remaining
 * paths are then either drawn as line elements or turned into closed line loops. Those loops are
 * passed together to the geometry helper to resolve connections, and each resulting loop is
 * triangulated. The region held in the area field is replaced by every subtraction, so results
 * depend on the order in which links are applied.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Clipper2Lib;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class PolygonDifference : IChainLink
{
    private readonly GeometryHelper geometryHelper;
    private PathsD area;
    private readonly Document doc;

    public PolygonDifference(Document doc, IList<IList<EnvPoint>> area, GeometryHelper geometryHelper)
    {
        this.doc = doc;
        this.geometryHelper = geometryHelper;

        // Each inner point list becomes one Clipper path, so holes and outer loops all sit in the
        // same path set.
        var points = area.Select(i => this.ToPath(i)).ToList();

        this.area = new PathsD(points);
    }

    private PathD ToPath(IList<EnvPoint> points)
    {
        return new PathD(new GeometryHelpers().RemoveCollinearItems(points)
                                              .Select(j => new PointD(j.X, j.Y))
                                              .ToList());
    }

    /// <summary>
    /// Links of any other type are ignored and leave the area unchanged. The final argument asks
    /// Clipper to round to 8 decimal places.
    /// </summary>
    public void SetNext(IChainLink sectionForDifference)
    {
        if (!(sectionForDifference is PolygonDifference section))
        {
            return;
        }

        this.area = Clipper.Difference(this.area, section.area, FillRule.EvenOdd, 8);
    }

    /// <summary>
    /// True when at least one path still has points, for example after a subtraction leaves part of
    /// the region. A null area gives false.
    /// </summary>
    public bool HasNext()
    {
        var area = this.area;
        if (area is null)
        {
            return false;
        }

        return area.Any(i => i.Count > 0);
    }

    public IList<ITriangle> GetTriangles(Document doc)
    {
        // The loops go to ResolveConnections as one list, so connections between loops are
        // resolved before any triangulation happens.
        var loops = this.area.Select(i => this.ToSurfaceLoop(i)).ToList();
        return this.geometryHelper.ResolveConnections(this.doc, loops)
                   .SelectMany(i => this.GetTriangles(i))
                   .ToList();
    }

    public void DrawBoundaries(Document doc)
    {
        foreach (PathD path in this.area)
        {
            this.DrawBoundary(doc, path);
        }
    }

    private void DrawBoundary(Document doc, PathD path)
    {
        // Clipper works only in XY, so every point is put back at Z = 0.
        var points = path.Select(p => new EnvPoint(p.x, p.y, 0d)).ToList();
        var lines = this.GetLines(points);
        new GeometryHelpers().CreateLineElements(doc, lines, false);
    }

    private SurfaceLoop ToSurfaceLoop(PathD path)
    {
        var points = path.Select(p => new EnvPoint(p.x, p.y, 0d)).ToList();
        var lines = this.GetLines(points);
        return new SurfaceLoop(this.doc, lines);
    }

    /// <summary>
    /// Closes the loop by joining the last point back to the first. For example, points A, B, C
    /// give lines AB, BC and CA. An empty list gives no lines, and a single point is paired with
    /// itself.
    /// </summary>
    private IList<IRevitLine> GetLines(IList<EnvPoint> points)
    {
        var result = new List<IRevitLine>();
        for (int i = 0; i < points.Count; i++)
        {
            int j = (i == points.Count - 1) ? 0 : i + 1;

            var line = new EnvLine(points[i], points[j]);
            result.Add(line);
        }

        return result;
    }

    private IEnumerable<ITriangle> GetTriangles(SurfaceLoop loop)
    {
        return loop.Triangulate(this.doc);
    }
}
