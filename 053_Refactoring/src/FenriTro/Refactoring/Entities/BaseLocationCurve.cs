/*
 * Represents a base path as a Hermite spline laid at a single elevation, built either from wall
 * location curves or from topo control points. The wall constructor takes its Z range from wall
 * frame curves, flattens the tessellated location curves to the minimum Z, and works out which
 * side of the spline the wall side curves lie on. The topo constructor also builds a ruled search
 * solid from a trimmed spline. FindWalls collects walls that pass checks against that solid, and
 * FindReferenceForWall picks the wall face whose normal points to the side given by the side
 * vector.
 */
namespace FenriTro.Refactoring.Entities;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Autodesk.Revit.DB;
using Filters;
using Points;
using UI;

public class BaseLocationCurve
{
    private Document _doc;
    private HermiteSpline _baseLocationSpline;
    private Solid _solidForSearch;
    private double _elevationDiff;
    private double _minZLocation;
    private double _maxZLocation;
    /// <summary>
    /// Defaults to +Z; only the wall constructor replaces it, with either +Z or -Z.
    /// </summary>
    private XYZ _vectorForSideDetection = new XYZ(0, 0, 1);
    private XYZ _searchDirection = new XYZ(0, 0, 1);

    public BaseLocationCurve(Document doc)
    {
        _doc = doc;
    }

    /// <summary>
    ///     Get Location lines from Wall as spline
    /// </summary>
    public BaseLocationCurve(Document doc, List<Curve> wallLocationCurves, List<Curve> wallSideCurves,
        List<Curve> allWallsFrames)
    {
        _doc = doc;
        // The order matters: SetZtoMin reads _minZLocation while the spline is built, and
        // GetSideVector reads the spline.
        InstantiateVariables(allWallsFrames);
        InstantiateSpline(wallLocationCurves);
        _vectorForSideDetection = GetSideVector(wallSideCurves);
    }

    /// <summary>
    ///     Get Location lines from Toposurface as spline
    /// </summary>
    public BaseLocationCurve(Document doc, List<XYZ> controlPoints, double elevationDiff)
    {
        _doc = doc;
        _elevationDiff = elevationDiff;
        // The base height is taken from the first control point only, and the top is that height
        // plus elevationDiff.
        _minZLocation = controlPoints.First().Z;
        _maxZLocation = _minZLocation + _elevationDiff;
        _baseLocationSpline = HermiteSpline.Create(controlPoints, false);
        // Only this constructor builds SolidForSearch; after the wall constructor it stays null
        // unless assigned through the property before FindWalls runs.
        CreateSolidForSearchingWalls();
    }

    public Document Doc
    {
        get => _doc;
        set => _doc = value;
    }
    
    public HermiteSpline BaseLocationSpline
    {
        get => _baseLocationSpline;
        set => _baseLocationSpline = value;
    }

    public Solid SolidForSearch
    {
        get => _solidForSearch;
        set => _solidForSearch = value;
    }

    public double ElevationDiff
    {
        get => _elevationDiff;
        set => _elevationDiff = value;
    }

    public XYZ VectorForSideDetection
    {
        get => _vectorForSideDetection;
        set => _vectorForSideDetection = value;
    }

    private void InstantiateVariables(List<Curve> allWallsFrames)
    {
        // Min uses start-point Z and Max uses end-point Z, so frame curves are expected to run
        // upward from their start.
        _minZLocation = allWallsFrames.Min(m => m.GetEndPoint(0).Z);
        _maxZLocation = allWallsFrames.Max(m => m.GetEndPoint(1).Z);
        _elevationDiff = Math.Abs(_maxZLocation - _minZLocation);
    }


    private void InstantiateSpline(List<Curve> wallLocationCurves)
    {
        var allPoints = new List<XYZ>();
        // Every tessellated point is flattened to the minimum Z, so the spline lies in one
        // horizontal plane.
        foreach (var curve in wallLocationCurves) allPoints.AddRange(curve.Tesselate().Select(SetZtoMin));

        // Duplicates, judged by PointEqualityComparer, are removed first, because shared curve
        // ends would otherwise repeat a point in the spline input.
        allPoints = allPoints.Distinct(new PointEqualityComparer()).ToList();

        PolylineCleaner.RemoveShortSegments(_doc, allPoints);
        _baseLocationSpline = HermiteSpline.Create(allPoints, false);
    }


    private void CreateSolidForSearchingWalls()
    {
        // The spline is trimmed by 1/200 of its end parameter at each end; for an end parameter of
        // 10, the bound becomes start + 0.05 to 9.95. MakeBound changes the stored spline itself.
        var param = BaseLocationSpline.GetEndParameter(1) / 200;
        BaseLocationSpline.MakeBound(BaseLocationSpline.GetEndParameter(0) + param,
            BaseLocationSpline.GetEndParameter(1) - param);
        SolidForSearch = RuledSolidBuilder.CreateRuledSolid(BaseLocationSpline, _elevationDiff, _searchDirection);
    }

    private XYZ GetSideVector(List<Curve> curves)
    {
        // Tangent at the normalized start of the spline, crossed with the direction from the
        // spline start to the first side curve's start at minimum Z.
        var modelCurveTanPoint = BaseLocationSpline.ComputeDerivatives(0, true).BasisX.Normalize();
        var point = curves.First().GetEndPoint(0);
        var findEndPoint = new XYZ(point.X, point.Y, _minZLocation);
        var cross = (findEndPoint - BaseLocationSpline.GetEndPoint(0)).Normalize();
        var crossProduct = modelCurveTanPoint.CrossProduct(cross);
        // A positive Z means the side curve lies to the left of the tangent, for example tangent
        // (1,0,0) and direction (0,1,0) give (0,0,1); zero or negative gives -Z.
        var z = crossProduct.Z > 0 ? 1 : -1;
        return new XYZ(0, 0, z);
    }


    public List<ElementId> FindWalls(List<Element> allWallsInProject)
    {
        var wallsWithinSolid = new ConcurrentBag<ElementId>();
        // Walls are checked in parallel into a ConcurrentBag, so the order of returned ids is not
        // deterministic.
        Parallel.ForEach(allWallsInProject, wall =>
        {
            if (wall == null) return;
            var check = wall.ElementIsValidToGetEarthPoints(SolidForSearch);
            if (check == null) return;
            if (FilterClass.CheckForOpeningInWalls(wall)) return;
            wallsWithinSolid.Add(check);
        });

        var wallsIds = wallsWithinSolid.ToList();
        return wallsIds;
    }


    public Reference FindReferenceForWall(Wall wall)
    {
        Reference wallFaceReference = null;

        var wallCurve = ((LocationCurve)wall.Location).Curve;
        var midWallPoint = wallCurve.Evaluate(0.5, true);

        // If projecting the wall's midpoint onto the spline returns null, the tangent is taken at
        // raw parameter 0.
        var curveParam = 0.0;
        var computeProjection = BaseLocationSpline.Project(midWallPoint);
        if (computeProjection != null) curveParam = computeProjection.Parameter;
        var modelCurveTanPoint = BaseLocationSpline.ComputeDerivatives(curveParam, false).BasisX.Normalize();
        // With tangent (1,0,0) and side vector (0,0,1) the target direction is (0,-1,0); a -Z side
        // vector flips it to (0,1,0).
        var wallProjectionToCurveDirection = modelCurveTanPoint.CrossProduct(_vectorForSideDetection);

        var externalWallFaces = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).ToList();
        var internalWallFaces = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior).ToList();

        // Exterior faces are tried first and the first match is returned; each normal is sampled
        // at the centre of the face's UV box and compared with a 0.1 tolerance.
        foreach (var wallFaceRef in externalWallFaces)
        {
            var face = wall.GetGeometryObjectFromReference(wallFaceRef) as Face;
            var wallFaceBoundingBox = face.GetBoundingBox();
            var uvPoint = (wallFaceBoundingBox.Min + wallFaceBoundingBox.Max) / 2;
            var eval = face.ComputeNormal(uvPoint);
            var isTheCorrectFace = eval.IsAlmostEqualTo(wallProjectionToCurveDirection, 1e-1);
            if (!isTheCorrectFace) continue;
            return wallFaceRef;
        }

        foreach (var wallFaceRef in internalWallFaces)
        {
            var face = wall.GetGeometryObjectFromReference(wallFaceRef) as Face;
            var wallFaceBoundingBox = face.GetBoundingBox();
            var uvPoint = (wallFaceBoundingBox.Min + wallFaceBoundingBox.Max) / 2;
            var eval = face.ComputeNormal(uvPoint);
            var isTheCorrectFace = eval.IsAlmostEqualTo(wallProjectionToCurveDirection, 1e-1);
            if (!isTheCorrectFace) continue;
            wallFaceReference = wallFaceRef;
            break;
        }

        // Null when no exterior or interior face normal matches the target direction.
        return wallFaceReference;
    }

    private XYZ SetZtoMin(XYZ p)
    {
        return new XYZ(p.X, p.Y, _minZLocation);
    }
}
