/*
 * Supplies point lists for TopographySurface elements, and returns an empty list for any other
 * element. A per-surface ThreePointFrame is fetched from the data store and used to map edge and
 * surface points from the point source. The topography's own points are then appended, and the
 * path builder orders the result. Boundary and contour requests run the same steps with the same
 * arguments, so they return equal paths. Outline and split requests return the raw topography
 * points.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyPointProvider : SurfaceGeometrySource, IElementPointProvider
{
    public TopographyPointProvider(ISurfaceDataStore surfaceDataStore, ITopographyPointSource pointSource, IPointPathBuilder pathBuilder)
    {
        _surfaceDataStore = surfaceDataStore;
        _pointSource = pointSource;
        _pathBuilder = pathBuilder;
    }

    public IList<XYZ> GetBoundaryPoints(Element element)
    {
        TopographySurface topography = element as TopographySurface;
        if (topography == null)
        {
            return new List<XYZ>();
        }
        ThreePointFrame frame = GetFrame(topography);
        IList<XYZ> surfacePoints = GetTransformedSurfacePoints(topography, frame);
        IList<XYZ> topoPoints = GetTopoPoints(topography);
        IList<XYZ> edgePoints = GetTransformedEdgePoints(topography, frame);
        // Surface points come first, followed by the topography's own points. If the frame is
        // invalid, only the topography points remain and the edge list is empty.
        List<XYZ> allPoints = surfacePoints.Concat(topoPoints).ToList();
        // The same true flag and 1e-05 value are passed in both path-building methods.
        return _pathBuilder.BuildPath(edgePoints, allPoints, true, 1e-05);
    }

    public IList<XYZ> GetOutlinePoints(Element element)
    {
        TopographySurface topography = element as TopographySurface;
        if (topography == null)
        {
            return new List<XYZ>();
        }
        return topography.GetPoints();
    }

    public IList<XYZ> GetContourPoints(Element element)
    {
        TopographySurface topography = element as TopographySurface;
        if (topography == null)
        {
            return new List<XYZ>();
        }
        ThreePointFrame frame = GetFrame(topography);
        IList<XYZ> surfacePoints = GetTransformedSurfacePoints(topography, frame);
        IList<XYZ> topoPoints = GetTopoPoints(topography);
        IList<XYZ> edgePoints = GetTransformedEdgePoints(topography, frame);
        List<XYZ> allPoints = surfacePoints.Concat(topoPoints).ToList();
        return _pathBuilder.BuildPath(edgePoints, allPoints, true, 1e-05);
    }

    public IList<XYZ> GetSplitPoints(Element element)
    {
        TopographySurface topography = element as TopographySurface;
        if (topography == null)
        {
            return new List<XYZ>();
        }
        // Returns the raw topography points without mapping them through the frame.
        return GetTopoPoints(topography);
    }

    private ThreePointFrame GetFrame(TopographySurface topography)
    {
        return _surfaceDataStore.GetSurfaceData(topography);
    }

    private IList<XYZ> GetTransformedEdgePoints(TopographySurface topography, ThreePointFrame frame)
    {
        // An invalid frame gives no edge points, instead of applying an unusable mapping.
        if (!frame.IsValid)
        {
            return new List<XYZ>();
        }
        // Each edge point is mapped through frame.OfPoint before it is used.
        return _pointSource.GetEdgePoints(topography).Select(frame.OfPoint).ToList();
    }

    private IList<XYZ> GetTransformedSurfacePoints(TopographySurface topography, ThreePointFrame frame)
    {
        if (!frame.IsValid)
        {
            return new List<XYZ>();
        }
        return _pointSource.GetSurfacePoints(topography).Select(frame.OfPoint).ToList();
    }

    private IList<XYZ> GetTopoPoints(TopographySurface topography)
    {
        // The null checks also cover GetPoints returning null, which gives an empty list.
        return topography?.GetPoints() ?? new List<XYZ>();
    }

    private readonly ISurfaceDataStore _surfaceDataStore;
    private readonly ITopographyPointSource _pointSource;
    private readonly IPointPathBuilder _pathBuilder;
}
