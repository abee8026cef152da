/*
 * Turns two picked points into a straight line or an arc, shows it on a Topography DirectShape,
 * and replaces the session's profile points with points sampled along the curve. Bind must come
 * first, then SetInputPoints, then TryApplyShape, which does the curve and point work in one
 * transaction. The DirectShape is kept in voiderDirectShape and reused while it stays valid; Begin
 * and DeleteShape delete it. Before new profile points are built, the current ones are handed to
 * the curve writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchPointManager : IEditSession2
{
    private readonly IDistanceCalculator chamferFilletSubdivisionWorker;
    private readonly IInterfaceManager interfaceManager;
    private readonly IProfileEditor curveSubdivisionsExtraTessellator;
    private readonly IPointFactory pointWorker;
    private readonly ICurveWriter curveWriter;
    private readonly IOptionsHolder optionsHolder;
    private readonly IGeometryHost directShapesManager;
    private Document revitDocument;
    private DirectShape voiderDirectShape;
    /// <summary>
    /// GetProfilePoints returns this live list. Bind, ResetPoints and each apply replace it rather
    /// than clear it.
    /// </summary>
    private IList<IProfilePoint> modficicationPoints;
    private IList<XYZ> drawingPoints;
    private Curve curveRelatedToDrawing;

    public SketchPointManager(
        IDistanceCalculator chamferFilletSubdivisionWorker,
        IInterfaceManager interfaceManager,
        IProfileEditor curveSubdivisionsExtraTessellator,
        IPointFactory pointWorker,
        ICurveWriter curveWriter,
        IOptionsHolder optionsHolder,
        IGeometryHost directShapesManager)
    {
        this.chamferFilletSubdivisionWorker = chamferFilletSubdivisionWorker;
        this.interfaceManager = interfaceManager;
        this.curveSubdivisionsExtraTessellator = curveSubdivisionsExtraTessellator;
        this.pointWorker = pointWorker;
        this.curveWriter = curveWriter;
        this.optionsHolder = optionsHolder;
        this.directShapesManager = directShapesManager;
    }

    /// <summary>
    /// Returns false without opening a transaction when no points are set. At least two points are
    /// needed, since the curve builders read indices 0 and 1. Options are reset only after the
    /// commit.
    /// </summary>
    public bool TryApplyShape(int pointDensity, double heightCoefficient)
    {
        if ((drawingPoints == null) || (!drawingPoints.Any()))
        {
            return false;
        }
        using (Transaction transaction = new Transaction(revitDocument))
        {
            transaction.Start("ArcOp");
            createCurvesFromDrawing(drawingPoints, heightCoefficient);
            linerActionOnModickAll(pointDensity);
            transaction.Commit();
        }
        optionsHolder.ResetOptions();
        return true;
    }

    /// <summary>
    /// The writer receives the previous set before the new points replace it.
    /// </summary>
    private void linerActionOnModickAll(int arcPointThickness)
    {
        removeModificationPoints();
        modficicationPoints = getModificationPoints(arcPointThickness);
        placeModificationPoints();
    }

    private void placeModificationPoints()
    {
        // Each profile point must also be an IEditCommand, or the cast throws.
        foreach (var modPt in modficicationPoints)
        {
            ((IEditCommand)modPt).SetPointOnRequestedZetHeight();
        }
    }

    private IList<IProfilePoint> getModificationPoints(int arcPointThickness)
    {
        // Curves already on the surface decide where the new curve is split into spans.
        IList<Curve> curves = curveSubdivisionsExtraTessellator.getExistedCurvesOnBlankSurface();
        return getCurvePoints(curveRelatedToDrawing, arcPointThickness, curves)
            .Select(convertPointToPoint)
            .ToList();
    }

    private void removeModificationPoints()
    {
        curveWriter.WriteProfilePoints(revitDocument, modficicationPoints);
    }

    private void createCurvesFromDrawing(IList<XYZ> middlePoints, double heightCoefficient)
    {
        // A heightCoefficient within ±0.05 gives a straight segment; any other value gives an arc.
        curveRelatedToDrawing = isStraightLine(heightCoefficient)
            ? getSegmentLine(middlePoints)
            : getNonSameElevationArch(middlePoints, heightCoefficient);
        if (curveRelatedToDrawing == null)
        {
            return;
        }
        interfaceManager.SetLineStyle(curveRelatedToDrawing, InnerLineStyle.Sketch);
        voiderDirectShape = getVoiderDirectShape();
        directShapesManager.SetShapeForVersion(voiderDirectShape, new List<GeometryObject>
        {
            curveRelatedToDrawing,
        });
    }

    /// <summary>
    /// If any measured parameter is positive, the curve is sampled span by span between the
    /// parameters; otherwise it is sampled evenly from 0. With the count reduced by one, each span
    /// yields arcPointThickness + 1 points, while the even sampler yields arcPointThickness + 2.
    /// </summary>
    private IList<XYZ> getCurvePoints(Curve baseCurve, int arcPointThickness, IList<Curve> curves)
    {
        IList<double> subParams = chamferFilletSubdivisionWorker.MeasureDistances(curves, baseCurve);
        if (subParams.Any(a => a > 0))
        {
            return getMiddlePointsBetweenSubParametersSafe(baseCurve, subParams, arcPointThickness - 1);
        }
        return getMiddlePointsBetweenFromZero(baseCurve, arcPointThickness);
    }

    /// <summary>
    /// Walks consecutive normalized parameters and skips spans shorter than 0.01. Example with
    /// count 2 and parameters [0, 0.5, 1]: the step is 0.5/3, so the first span gives 0, 0.167,
    /// 0.333 and 0.5, and the second gives 0.5, 0.667, 0.833 and 1, with 0.5 appearing in both.
    /// </summary>
    private IList<XYZ> getMiddlePointsBetweenSubParametersSafe(Curve baseCurve, IList<double> subParams, int arcPointThickness)
    {
        List<XYZ> output = new List<XYZ>();
        int k;
        for (k = 1; k < subParams.Count; k++)
        {
            double paramStart = subParams[k - 1];
            double paramEnd = subParams[k];
            if (Math.Abs(paramStart - paramEnd) >= 0.01)
            {
                double paramSpace = (paramEnd - paramStart) / (arcPointThickness + 1);
                List<XYZ> points = Enumerable.Range(0, arcPointThickness + 1)
                    .Select(a => paramStart + a * paramSpace)
                    .Select(a => baseCurve.Evaluate(a, true))
                    .ToList();
                points.Add(baseCurve.Evaluate(paramEnd, true));
                output.AddRange(points);
            }
        }
        return output;
    }

    private IList<XYZ> getMiddlePointsBetweenFromZero(Curve baseCurve, int arcPointThickness)
    {
        // Example with count 3: the step is 0.25, giving normalized parameters 0, 0.25, 0.5 and
        // 0.75, then the curve's end point, for five points in all.
        double parameterSpace = 1 / (arcPointThickness + 1.0);
        List<XYZ> output = Enumerable.Range(0, arcPointThickness + 1)
            .Select(a => a * parameterSpace)
            .Select(a => baseCurve.Evaluate(a, true)).ToList();
        output.Add(baseCurve.GetEndPoint(1));
        return output;
    }

    /// <summary>
    /// An existing valid DirectShape is reused, so repeated applies redraw one element instead of
    /// adding new ones.
    /// </summary>
    private DirectShape getVoiderDirectShape()
    {
        if (getExistVoider())
        {
            return voiderDirectShape;
        }
        return createVoider();
    }

    private DirectShape createVoider()
    {
        DirectShape voider = DirectShape.CreateElement(revitDocument, new ElementId(BuiltInCategory.OST_Topography));
        directShapesManager.ApplyShapeOptions(voider, true);
        return voider;
    }

    /// <summary>
    /// Arc.Create treats its third point as a point on the arc, so this point sets the bulge. It
    /// lies off the chord midpoint along the horizontal perpendicular, by heightCoefficient times
    /// half the chord. Example: (0,0,0) to (10,0,0) with 0.5 gives (5,-2.5,0); 1 gives a half
    /// circle; a negative value bulges the other way.
    /// </summary>
    private Curve getNonSameElevationArch(IList<XYZ> drawingPoints, double heightCoefficient)
    {
        XYZ dirLine = drawingPoints[1] - drawingPoints[0];
        XYZ crossLine = XYZ.BasisZ.CrossProduct(dirLine).Normalize();
        XYZ midPoint = drawingPoints[0] + (dirLine * 0.5);
        double distance = midPoint.DistanceTo(drawingPoints[0]);
        XYZ centerPoint = midPoint - (crossLine * heightCoefficient * distance);
        return Arc.Create(drawingPoints[0], drawingPoints[1], centerPoint);
    }

    private Curve getSegmentLine(IList<XYZ> middlePoints)
    {
        return Line.CreateBound(middlePoints[0], middlePoints[1]);
    }

    private bool isStraightLine(double heightCoefficient)
    {
        return Math.Abs(heightCoefficient) < 0.05;
    }

    public void DeleteShape()
    {
        if (getExistVoider())
        {
            revitDocument.Delete(voiderDirectShape.Id);
        }
    }

    /// <summary>
    /// After Delete the element is no longer a valid object, so this check fails and the next curve
    /// creates a new DirectShape.
    /// </summary>
    private bool getExistVoider()
    {
        if ((voiderDirectShape != null) && (voiderDirectShape.IsValidObject) && (!voiderDirectShape.Id.Equals(ElementId.InvalidElementId)))
        {
            return true;
        }
        return false;
    }

    IList<IProfilePoint> IEditSession2.GetProfilePoints()
    {
        return modficicationPoints;
    }

    public void Bind(Document doc)
    {
        revitDocument = doc;
        modficicationPoints = new List<IProfilePoint>();
    }

    /// <summary>
    /// Drops the list without passing it to the curve writer, unlike RemoveModificationPoints.
    /// </summary>
    public void ResetPoints()
    {
        modficicationPoints = new List<IProfilePoint>();
    }

    /// <summary>
    /// Deletes any DirectShape left from an earlier curve. The caller needs an open transaction for
    /// the Delete.
    /// </summary>
    public void Begin()
    {
        removeVoider();
    }

    private void removeVoider()
    {
        if (getExistVoider())
        {
            revitDocument.Delete(voiderDirectShape.Id);
        }
    }

    public void RemoveModificationPoints()
    {
        curveWriter.WriteProfilePoints(revitDocument, modficicationPoints);
    }

    public void SetInputPoints(IList<XYZ> value)
    {
        drawingPoints = value;
    }

    /// <summary>
    /// With an empty list, TryApplyShape returns false until new points are set.
    /// </summary>
    public void ClearDrawingPoints()
    {
        drawingPoints = new List<XYZ>();
    }

    private IProfilePoint convertPointToPoint(XYZ point)
    {
        return pointWorker.GetModificationPointOnSurfaceFromHost(revitDocument, point, true);
    }
}
