/*
 * Represents one mesh edge between two MeshPoints. Constructing it registers the edge with both
 * end points and builds a flat 2D line, an optional Revit Line and a rectangle sized by the
 * MinDistanceBetweenPoints setting. Triangles attach through AddTriangle, and when RemoveTriangle
 * takes away the last one, the edge detaches itself from both points. The triangle count marks
 * outer edges, and GetPointAtElevation interpolates a point along the edge at a given height.
 */
using System.Collections.Generic;
using System.Linq;
using EnvTopo.Entities.RectangleCreatorNS;
using RTree;

namespace EnvTopo.GeometryEntities;

using Autodesk.Revit.DB;
using Entities;
using IoC;
using ResultingSurfaceIoC.Utils;
using Rectangle = RTree.Rectangle;

public class MeshBorder
{
    public MeshPoint StartPoint { get; }
    public EnvLine FlatLine { get; }
    public MeshPoint EndPoint;

    private readonly uint _id;
    private HashSet<MeshTriangle> _triangles;
    public IList<MeshTriangle> Triangles => _triangles.ToList();

    public Line? Line { get; }
    public Rectangle Rectangle { get; }

    public IList<MeshPoint> Points => [StartPoint, EndPoint];

    public MeshBorder(MeshPoint startPoint, MeshPoint endPoint, uint id)
    {
        StartPoint = startPoint;
        EndPoint = endPoint;
        FlatLine = new EnvLine(startPoint.FlatPoint, endPoint.FlatPoint);
        _id = id;
        _triangles = [];
        // An edge too short for Revit gets no Revit line, because Line.CreateBound rejects
        // coincident or nearly coincident end points, so callers must handle a null Line.
        try
        {
            Line = startPoint.Point.DistanceTo(endPoint.Point) < double.Epsilon
                ? null
                : Line.CreateBound(startPoint.Point.ToXYZ(), endPoint.Point.ToXYZ());
        }
        catch (Autodesk.Revit.Exceptions.ArgumentsInconsistentException)
        {
            Line = null;
        }

        // Once registered, the edge is visible to MeshPoint.GetBorderTo, GetConnectedPoints and
        // IsBorderPoint.
        EndPoint.AddBorder(this);
        StartPoint.AddBorder(this);

        Rectangle = IoCContainer.MainResolve<IRectangleCreator>().GetRectangle(FlatLine, new MinDistanceBetweenPoints().Value);
    }

    public bool IsFromPoints(MeshPoint meshPoint, MeshPoint secondPoint)
    {
        if (StartPoint == meshPoint && EndPoint == secondPoint) return true;
        return StartPoint == secondPoint && EndPoint == meshPoint;
    }

    public void AddTriangle(MeshTriangle triangle)
    {
        // Adding the same triangle twice leaves one entry, so the count that IsTopoBorder reads
        // stays exact.
        if (_triangles.Contains(triangle)) return;
        _triangles.Add(triangle);
    }

    public void RemoveTriangle(MeshTriangle triangle)
    {
        _triangles.Remove(triangle);
        // The edge stays attached to its points while any triangle uses it. An edge that never
        // received a triangle also stays attached, because ReleaseNodes is reached only from here.
        if (_triangles.Any()) return;
        ReleaseNodes();
    }

    private void ReleaseNodes()
    {
        StartPoint.RemoveBorder(this);
        EndPoint.RemoveBorder(this);
    }

    public bool Contains(MeshPoint meshPoint) => StartPoint == meshPoint || EndPoint == meshPoint;

    public bool IsTopoBorder() => _triangles.Count == 1;

    public EnvPoint? GetPointAtElevation(double elevation)
    {
        var startPointElevation = StartPoint.Elevation;
        var endPointElevation = EndPoint.Elevation;

        // Linear fraction along the edge: start 10, end 20, elevation 15 gives 0.5. Equal end
        // elevations divide by zero, giving infinity or NaN; NaN is rejected explicitly.
        var p = (elevation - startPointElevation) / (endPointElevation - startPointElevation);
        // When the end elevations are equal but the target differs, the division gives infinity,
        // which this range check rejects. The double.Epsilon margin is tiny, so p must lie
        // practically within 0 to 1.
        if (double.IsNaN(p) || p is > 1 + double.Epsilon or < 0 - double.Epsilon) return null;
        var pointAtLine = FlatLine.Evaluate(p, true);
        return new EnvPoint(pointAtLine.X, pointAtLine.Y, elevation);
    }

    public bool IsLieOnBorder(MeshPoint meshPoint)
    {
        var line = new EnvLine(StartPoint.FlatPoint, EndPoint.FlatPoint);
        return line.Distance(meshPoint.FlatPoint) < double.Epsilon;
    }
}

public class MinDistanceBetweenPoints
{
    /// <summary>
    /// The setting is read on every access and is not cached, so a changed value affects rectangles
    /// built afterwards.
    /// </summary>
    public double Value => IoCContainer.MainResolve<Settings>().MinDistanceBetweenPoints;
}
