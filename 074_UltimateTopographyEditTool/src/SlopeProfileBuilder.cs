/*
 * Builds and previews a slope path across a topography surface. The caller first passes the
 * document and then the intersection points through the two InitializeSurface overloads.
 * CreateSlopePathLine then turns the first point and a height-adjusted last point into a line or
 * arc and draws it as a DirectShape preview inside one transaction. In the same transaction it
 * replaces the marker points sampled along the curve between its crossings with the surface, and
 * it then stores the curve's plan length in the shared slope parameters. ClearPreview, SaveTopo
 * and UndoTopo later remove the preview shape, delete the markers, or forget them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SlopeProfileBuilder : ITopoSurfaceBuilder
{
    private readonly ISlopePathLineIntersector _slopePathLineIntersector;
    private readonly IRTreeXYZComparer _xyzComparer;
    private readonly IInterfaceManager _interfaceManager;
    private readonly ITopoPointEditor _topoPointEditor;
    private Document _doc;
    private DirectShape _ds;
    /// <summary>
    /// Replaced on each draw, and null when no trim parameter is set; the marker sampling and the
    /// stored slope length both read it.
    /// </summary>
    private Curve _curve;
    /// <summary>
    /// Markers currently in the document; their ids are deleted before a new set replaces them.
    /// </summary>
    private IList<ITopoPoint> _compareLines;
    /// <summary>
    /// Set by InitializeSurface(IList&lt;XYZ&gt;); only the first, second and last entries are
    /// read, so CreateSlopePathLine needs at least two points.
    /// </summary>
    private IList<XYZ> _intersectionPointsXYZ;

    public SlopeProfileBuilder(
        ISlopePathLineIntersector iSlopePathLineIntersector, 
        IRTreeXYZComparer iXyzComparer,
        IInterfaceManager iInterfaceManager,
        ITopoPointEditor iTopoPointEditor)
    {
        _xyzComparer = iXyzComparer;
        _interfaceManager = iInterfaceManager;
        _slopePathLineIntersector = iSlopePathLineIntersector;
        _topoPointEditor = iTopoPointEditor;
    }//----------------------------------------------------------------

    /// <summary>
    /// Measures the curve in plan: tessellated points are flattened to Z = 0, points within 1/304.8
    /// feet (one millimetre) are merged, and a Hermite spline through the rest gives the length.
    /// Null input, or a spline that cannot be built, yields 0.
    /// </summary>
    public double GetCurveLength(Curve onPlaneCurve)
    {
        Curve slopeCurve = onPlaneCurve == null ? null : GenerateSlopeCurve(onPlaneCurve);
        return slopeCurve?.Length ?? 0;
    }//-----------------------------------------------------------------

    public void CreateSlopePathLine()
    {
        IList<XYZ> pathPoints = GetPathPointsWithEndHeight(_intersectionPointsXYZ);

        using (Transaction transaction = new Transaction(_doc))
        {
            // All document changes below share this one transaction, so the preview shape and the
            // markers are committed or rolled back together.
            transaction.Start(ResourceCache.GetString(2099180988));

            DrawSlopePathLine(pathPoints);

            // Runs after drawing because the markers are sampled along the newly set _curve.
            UpdateTopoPoints();

            transaction.Commit();
        }

        // Reported after the commit from the drawn curve's plan length; it is 0 when no curve was
        // drawn.
        ServiceLocator.GetSlopeParameters().SetSlopeLength(GetCurveLength(_curve));
    }//----------------------------------------------------------------------

    private void UpdateTopoPoints()
    {
        // Old markers must be deleted before _compareLines is replaced, or their ids would be lost
        // and the elements left in the document.
        ClearCompareLines();
        _compareLines = GetComparisonPoints();
        GenerateCompareLines();
    }//--------------------------------------------------------------------------

    private void GenerateCompareLines()
    {
        for (int i = 0; i < _compareLines.Count; i++)
        {
            _compareLines[i].Generate();
        }
    }//--------------------------------------------------------------------------

    private IList<ITopoPoint> GetComparisonPoints()
    {
        // Each sampled point becomes a new TopoPointMarker; the markers are only placed once
        // GenerateCompareLines runs.
        return GetSlopePathFromFirstCurveToLastIntersectionPoint(5)
            .Select(p => new TopoPointMarker(_doc, p)).Cast<ITopoPoint>().ToList();
    }//--------------------------------------------------------------------------

    private void ClearCompareLines()
    {
        // Markers whose Id is null are skipped, as they have no element to delete.
        List<ElementId> pointIds = _compareLines.Select(p => p.Id).Where(i => i != null).ToList();
        if (pointIds.Any())
        {
            _doc.Delete(pointIds);
        }
    }//--------------------------------------------------------------------------

    private void DrawSlopePathLine(IList<XYZ> iPathPoints)
    {
        _curve = GetSlopePathCurve(iPathPoints);
        // Without a trim parameter no curve exists, and the earlier DirectShape keeps its previous
        // shape.
        if(_curve == null)
        {
            return;
        }

        _interfaceManager.SetLineStyle(_curve, InnerLineStyle.Sketch);

        _ds = GetDirectShape();

        // SetShape replaces the geometry of a reused DirectShape, so repeated previews update one
        // element instead of adding new ones.
        _ds.SetShape(new List<GeometryObject> { _curve });
    }//----------------------------------------------------------------------

    private Curve GenerateSlopeCurve(Curve onPlaneCurve)
    {
        List<XYZ> listPoints = onPlaneCurve.Tessellate().Select(p => new XYZ(p.X, p.Y, 0)).ToList();

        IList<XYZ> distinctPoints = _xyzComparer.InitialiseAndDistinct(listPoints, 1 / 304.8, true);
        try
        {
            return HermiteSpline.Create(distinctPoints, false);
        }
        catch
        {
            return null;
        }
    }//-----------------------------------------------------------------

    /// <summary>
    /// Keeps the first point as is and lifts the last one to the end height that the slope
    /// parameters derive from the plan length of a path built between the given points. The result
    /// always has exactly two points, which is what GetSlopePathCurve reads.
    /// </summary>
    private IList<XYZ> GetPathPointsWithEndHeight(IList<XYZ> iIntersectionPointsXYZ)
    {
        XYZ lastPoint = iIntersectionPointsXYZ.Last();
        Curve slopeCurve = GetSlopePathCurve(iIntersectionPointsXYZ);
        double slopeLength = GetCurveLength(slopeCurve);
        double endHeight = ServiceLocator.GetSlopeParameters().GetEndHeight(slopeLength);
        XYZ endPoint = new XYZ(lastPoint.X, lastPoint.Y, endHeight);

        return new List<XYZ> { iIntersectionPointsXYZ.First(), endPoint };
    }//-----------------------------------------------------------------

    /// <summary>
    /// Must be called before any method that touches the document or the markers; it also starts a
    /// fresh, empty marker list.
    /// </summary>
    public void InitializeSurface(Document iDocument)
    {
        _doc = iDocument;
        _compareLines = new List<ITopoPoint>();
    }//--------------------------------------------------------------------------

    public IList<ITopoPoint> GetPathSegments()
    {
        return _compareLines;
    }//--------------------------------------------------------------------------

    /// <summary>
    /// Stores the caller's list reference, so later changes to that list are seen here.
    /// </summary>
    public void InitializeSurface(IList<XYZ> intersectionXYZ)
    {
        _intersectionPointsXYZ = intersectionXYZ;
    }//--------------------------------------------------------------------------

    public void ClearPreview()
    {
        DeleteDirectShapeIfExists();
    }//--------------------------------------------------------------------------

    /// <summary>
    /// Deletes the marker elements but keeps the list, so GetPathSegments still returns the old
    /// entries. Like ClearPreview, it changes the document and so needs an open transaction.
    /// </summary>
    public void SaveTopo()
    {
        List<ElementId> pointIds = _compareLines.Select(p => p.Id).Where(i => i != null).ToList();
        if (pointIds.Any())
        {
            _doc.Delete(pointIds);
        }
    }//--------------------------------------------------------------------------

    /// <summary>
    /// Only forgets the markers; any marker elements still in the document are not deleted here.
    /// </summary>
    public void UndoTopo()
    {
        _compareLines = new List<ITopoPoint>();
    }//--------------------------------------------------------------------

    private IList<XYZ> GetSlopePathFromFirstCurveToLastIntersectionPoint(int iNumberOfSegments)
    {
        // The as cast yields null when the stored id does not refer to a TopographySurface.
        TopographySurface topographySurface = _doc.GetElement(_topoPointEditor.GetTopographySurfaceId()) as TopographySurface;

        IList<double> intersectionPointsParameters = _slopePathLineIntersector.GetIntersectionPoints(topographySurface, _curve);

        // Normalized parameters 0 and 1 are the curve ends, so the first span runs from the start
        // to the first crossing and the last span from the last crossing to the end.
        intersectionPointsParameters.Insert(0, 0);
        intersectionPointsParameters.Add(1);

        // Passes one less than the requested count, because the helper divides each span into
        // iSegments + 1 steps.
        return GetSlopePathFromFirstCurveToLastIntersectionPoint(_curve, intersectionPointsParameters, iNumberOfSegments - 1);
    }

    private IList<XYZ> GetSlopePathFromFirstCurveToLastIntersectionPoint(
        Curve iSlopePathLine, 
        IList<double> iIntersectionPoints,
        int iSegments
    )
    {
        var intersectionPointsXyz = new List<XYZ>();

        for (int i = 1; i < iIntersectionPoints.Count; i++)
        {
            var parameterFirst = iIntersectionPoints[i - 1];
            var parameterLast = iIntersectionPoints[i];

            // Spans shorter than 0.01 in normalized parameter, such as a crossing at 0.005 right
            // after the start, are skipped rather than sampled.
            if (System.Math.Abs(parameterFirst - parameterLast) < 0.01)
            {
                continue;
            }

            // For the span 0.2 to 0.7 with iSegments 4, the step is 0.1 and the parameters are
            // 0.2, 0.3, 0.4, 0.5 and 0.6. The end 0.7 is then added separately, giving six points,
            // so rounding in the steps cannot drop it.
            var parameterStep = (parameterLast - parameterFirst) / (iSegments + 1);
            var allParameters = Enumerable.Range(0, iSegments + 1).Select(s => parameterFirst + s * parameterStep);
            
            var currentIntersectionPointsXyz = allParameters.Select(p => iSlopePathLine.Evaluate(p, true)).ToList();
            currentIntersectionPointsXyz.Add(iSlopePathLine.Evaluate(parameterLast, true));
            
            intersectionPointsXyz.AddRange(currentIntersectionPointsXyz);
        }

        return intersectionPointsXyz;
    }//-----------------------------------------------------------
    
    private DirectShape GetDirectShape()
    {
        return DirectShapeExists() ? _ds : NewDirectSchape(_doc);
    }//--------------------------------------------------------------------------

    private bool DirectShapeExists()
    {
        // IsValidObject turns false once the element is deleted, for example by an undo, which
        // makes GetDirectShape create a new one.
        return _ds != null && _ds.IsValidObject && !_ds.Id.Equals(ElementId.InvalidElementId);
    }//--------------------------------------------------------------------------
    
    private DirectShape NewDirectSchape(Document document)
    {
        // The preview shape is placed in the Topography category.
        return Autodesk.Revit.DB.DirectShape
            .CreateElement(document, new ElementId(BuiltInCategory.OST_Topography));
    }//--------------------------------------------------------------------------

    private void DeleteDirectShapeIfExists()
    {
        if (!DirectShapeExists())
        {
            return;
        }

        _doc.Delete(_ds.Id);
    }//--------------------------------------------------------------------

    private Curve GetSlopePathCurve(IList<XYZ> iIntersectionPointsXYZ)
    {
        double? trimCurveParameterOrNull = ServiceLocator.GetSlopeParameters().GetTrimCurveParameterOrNull();
        if (trimCurveParameterOrNull == null)
        {
            return null;
        }
        double trimCurveParameter = (double)trimCurveParameterOrNull;

        // A trim parameter with magnitude below 0.05 gives a straight line, which keeps Arc.Create
        // away from nearly collinear points.
        return IsNearlyStraight(trimCurveParameter)
            ? GetLineSlopeCurve(iIntersectionPointsXYZ)
            : GetArcSlopeCurve(iIntersectionPointsXYZ, trimCurveParameter);

    }//--------------------------------------------------------------------

    private bool IsNearlyStraight(double iTrimCurveParameter)
    {
        return System.Math.Abs(iTrimCurveParameter) < 0.05;
    }//--------------------------------------------------------------------

    private Curve GetArcSlopeCurve(IList<XYZ> iIntersectionPointsXYZ, double iTrimCurveParameter)
    {
        // Full chord from the first to the second point; its cross product with Z is horizontal
        // and points to the left of the chord in plan.
        XYZ halfVector = iIntersectionPointsXYZ[1] - iIntersectionPointsXYZ[0];
        XYZ orthUnitVector = XYZ.BasisZ.CrossProduct(halfVector).Normalize();

        // The base (center) of the height of the isosceles triangle.
        XYZ center = iIntersectionPointsXYZ[0] + halfVector * 0.5;
        double halfBase = center.DistanceTo(iIntersectionPointsXYZ[0]);
        // For points (0,0,0) and (10,0,0) with parameter 0.5: chord (10,0,0), perpendicular
        // (0,1,0), midpoint (5,0,0) and half base 5, so the arc passes through (5,-2.5,0). The
        // bulge is the parameter times half the chord, to the right for positive values and to the
        // left for negative ones; a value of 1 gives a half circle.
        XYZ thirdPoint = center - orthUnitVector * iTrimCurveParameter * halfBase;
        return Arc.Create(iIntersectionPointsXYZ[0], iIntersectionPointsXYZ[1], thirdPoint);
    }

    private Curve GetLineSlopeCurve(IList<XYZ> iIntersectionPointsXYZ)
    {
        // Uses only the first two points.
        return Line.CreateBound(iIntersectionPointsXYZ[0], iIntersectionPointsXYZ[1]);
    }//--------------------------------------------------------------------------
}
