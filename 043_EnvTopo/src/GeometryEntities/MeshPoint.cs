/*
 * Represents a mesh vertex that keeps its 3D point, a copy flattened to Z = 0, and a rectangle
 * around the flat copy sized by a minimum distance. It holds a list of the MeshBorders registered
 * with it and derives its neighbours, adjacent triangles and outer-boundary status from that list.
 * Connect creates a new edge, and the edge's constructor registers it on both ends.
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

public class MeshPoint
{
    private readonly EnvPoint _envPoint;
    private readonly EnvPoint _flatPoint;
    private IList<MeshBorder> _meshBordersList;

    public uint Id { get; }

    public EnvPoint FlatPoint => _flatPoint;

    public EnvPoint Point => _envPoint;

    public double Elevation { get; }
    public Rectangle Rectangle { get; }

    public MeshPoint(EnvPoint envPoint, uint id, double minDistanceBetweenPoints)
    {
        _envPoint = envPoint;
        Elevation = _envPoint.Z;
        _flatPoint = GetFlatPoint(envPoint);
        _meshBordersList = [];
        Id = id;
        Rectangle = CalculateRectangle(minDistanceBetweenPoints);
    }

    private Rectangle CalculateRectangle(double minDistanceBetweenPoints)
    {
        var result = IoCContainer.MainResolve<IRectangleCreator>()
            .GetRectangle(_flatPoint, minDistanceBetweenPoints, false);
        return result;
    }

    private EnvPoint GetFlatPoint(EnvPoint envPoint) => new EnvPoint(envPoint.X, envPoint.Y, 0);

    public double GetDistanceToFlatPoint(EnvPoint envPoint) => _flatPoint.DistanceTo(envPoint);

    public MeshBorder? GetBorderTo(MeshPoint secondPoint)
    {
        // Matches the edge in either direction and returns null when the two points are not
        // joined.
        return _meshBordersList.FirstOrDefault(x => x.IsFromPoints(this, secondPoint));
    }

    public void AddBorder(MeshBorder meshBorder) => _meshBordersList.Add(meshBorder);

    public void RemoveBorder(MeshBorder meshBorder) => _meshBordersList.Remove(meshBorder);

    public IList<MeshPoint> GetConnectedPoints() => _meshBordersList
        .SelectMany(s => new List<MeshPoint> { s.StartPoint, s.EndPoint }).ToHashSet().Where(x => x != this).ToList();

    public IList<MeshTriangle> GetConnectedTriangles()
    {
        return _meshBordersList.SelectMany(s => s.Triangles).ToHashSet()
            .Where(x => x.MeshPoints.Contains(this)).ToList();
    }

    /// <summary>
    /// True when any attached edge belongs to exactly one triangle.
    /// </summary>
    public bool IsBorderPoint() => _meshBordersList.Any(x => x.IsTopoBorder());

    public void Connect(MeshPoint meshPoint, EnvMesh envMesh)
    {
        // The MeshBorder constructor adds the edge to both points, and that is what links them.
        var border = new MeshBorder(this, meshPoint, envMesh.Counter.GetNextBorderId());
    }
}
