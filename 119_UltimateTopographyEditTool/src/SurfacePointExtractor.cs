using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;
using Extrapolator;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SurfacePointExtractor : IPointSampler
{
    // Fields
    private readonly IFaceCalculator context;
    private readonly IRTreeXYZComparer comparer;

    // Constructor
    public SurfacePointExtractor(IFaceCalculator ctx, IRTreeXYZComparer i)
    {
        context = ctx;
        comparer = i;
    }
    /// <summary>
    /// Gets extrapolated points inside a boundary given a number of meshes
    /// </summary>
    /// <param name="curves"> Boundary defining curves</param>
    /// <param name="faces"> Faces, enclosing the curves</param>
    /// <param name="meshes"> Context meshes where extrapolation will start</param>
    /// <returns>List of extrapolated points</returns>

    public IList<XYZ> SamplePoints(IList<Curve> curves, IList<Face> faces, IList<Mesh> meshes)
    {
        // With no boundary points left after face filtering, the extrapolator never runs and an
        // empty list is returned.
        var totalPoints = this.SamplePoints(curves, faces);

        if (totalPoints.Any())
        {
            return this.SamplePoints(totalPoints, meshes);
        }

        return new List<XYZ>();
    }
    /// <summary>
    /// Calculate extrapolated points given curves and enclosing faces
    /// </summary>
    /// <param name="curves"> Boundary defining curves</param>
    /// <param name="faces"> Faces, enclosing the curves</param>
    /// <returns> Readonly list of calculated points</returns>
    public IList<XYZ> SamplePoints(IList<Curve> curves, IList<Face> faces)
    {
        // convert each curve to points, then filter them against the faces
        var boundaryPoints = this.ConvertCurvesToPoints(curves);
        return this.CalculateExtrapolatedPoints(boundaryPoints, faces);
    }
    /// <summary>
    /// Calculate extrpolated points from points using meshes
    /// </summary>
    /// <param name="points"> Input points</param>
    /// <param name="meshes"> Meshes to extrapolate</param>
    /// <returns> Readonly list of calculated points</returns>
    public IList<XYZ> SamplePoints(IList<XYZ> points, IList<Mesh> meshes)
    {
        try
        {
            // Any failure inside extrapolation yields an empty list rather than an exception.
            return new ExtrapolateSurface(meshes.ToList(), points.ToList()).CalculateExtrapolatedPoints();
        }
        catch
        {
            return new List<XYZ>();
        }
    }
    #region Helpers
    private IList<XYZ> ConvertCurvesToPoints(IList<Curve> curves)
    {
        var points = curves.SelectMany(this.ConvertToPoints).ToList();
        // Neighbouring curves share endpoints; merging within 1e-6 drops those repeats.
        return this.comparer.InitialiseAndDistinct(points, 1e-6, false);
    }

    private IList<XYZ> ConvertToPoints(Curve curve)
    {
        if (!(curve is Line line))
        {
            // Not a line, tessellate
            return curve.Tessellate();
        }

        var points = new List<XYZ>();
        var start = line.GetEndPoint(0);
        var end = line.GetEndPoint(1);
        // Lines are split into 10 equal steps, giving 11 points including both ends; e.g. a line
        // from x=0 to x=10 yields x=0,1,…,10.
        var numDivisions = 10;
        for (var i = 0; i <= numDivisions; i++)
        {
            var t = i / (double)numDivisions;
            var point = start + t * (end - start);
            points.Add(point);
        }

        return points;
    }

    private IList<XYZ> RemoveNearPoints(IList<XYZ> points)
    {
        // merge points closer than one millimetre
        return this.comparer.InitialiseAndDistinct(points, 0.0032808398950131233, true);
    }

    private IList<XYZ> CalculateExtrapolatedPoints(IList<XYZ> points, IList<Face> faces)
    {
        var checkedValues = this.context.CheckFaces(points, faces);

        // checkedValues is indexed in step with points, so CheckFaces must return one entry per
        // input point in the same order; only points whose entry is null are kept.
        return points.Where((p, i) => checkedValues[i] is null).ToList();
    }

    private IList<XYZ> ExtrapolateFromCurves(IList<Curve> curves, IList<Mesh> meshes)
    {
        try
        {
            var curveLoops = this.ConvertToCurveLoop(curves);
            return new ExtrapolateSurface(meshes.ToList(), curveLoops.ToList()).CalculateExtrapolatedPoints();
        }
        catch
        {
            // If loop building or extrapolation throws, the plain tessellated boundary points are
            // returned instead.
            return curves.SelectMany(this.TessellateCurve).ToList();
        }
    }

    private IEnumerable<XYZ> TessellateCurve(Curve curve)
    {
        return curve.Tessellate();
    }

    private IList<CurveLoop> ConvertToCurveLoop(IList<Curve> curves)
    {
        var curveLoops = UltimateTopographyEditTool.Tools.GeomUtils.OrderCurves2(curves).Select(CurveLoop.Create);
        return curveLoops.ToList();
    }
    #endregion
}
