/*
 * Builds a Revit preview for inserting mid points: two initial points become a line or an arc,
 * drawn in a generic-model DirectShape, and points spread along that curve become highlighted topo
 * points. Init must run first to set the document, and SetIniPoints supplies the two points.
 * Create then rebuilds the curve and replaces the points from the previous Create. Where the curve
 * crosses the topo manager's flat curves, the crossings split it into segments that each get their
 * own spread of points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsPreviewCreatorNS
{
  internal class InsertMidPointsPreviewCreator : IInsertMidPointsPreviewCreator
  {
    private readonly IInsertMidPointsLinesIntersector _linesIntersector;
    private readonly IInterfaceManager _interfaceManager;
    private readonly ITopoManager _topoManager;
    private readonly ITopoPointsFactory _topoPointsFactory;
    private readonly ITopoPointsDeleter _topoPointsDeleter;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage;

    private readonly IDirectShapeCreator _directShapeCreator;

    /// <summary>
    /// Null until Init is called, and every document operation here uses it.
    /// </summary>
    private Document _doc;
    private DirectShape _mainDirectShape;
    /// <summary>
    /// Replaced on each Create; ResetTopoPoints forgets these points without deleting them from the
    /// document.
    /// </summary>
    private IList<ITopoPoint> _topoPoints;
    private IList<XYZ> _points;
    private Curve _mainCurve;

    public InsertMidPointsPreviewCreator(IInsertMidPointsLinesIntersector linesIntersector,IInterfaceManager interfaceManager,ITopoManager topoManager,ITopoPointsFactory topoPointsFactory,ITopoPointsDeleter topoPointsDeleter,ITemporaryPointsStorage temporaryPointsStorage,IDirectShapeCreator directShapeCreator)
    {
      _linesIntersector = linesIntersector;
      _topoManager = topoManager;
      _interfaceManager = interfaceManager;
      _temporaryPointsStorage = temporaryPointsStorage;
      _topoPointsFactory = topoPointsFactory;
      _directShapeCreator = directShapeCreator;
      _topoPointsDeleter = topoPointsDeleter;
    }

    /// <summary>
    /// Builds the main curve through the two initial points and the mid points on it; false when
    /// there are not two points to build it from.
    /// </summary>
    public bool Create(int density, double arcCurve)
    {
      // With fewer than two initial points, nothing is built, including after ResetIniPoints.
      if (_points == null || _points.Count < 2) return false;
      CreateMainCurve(_points, arcCurve);
      if (_mainCurve == null) return false;
      CreateTopoPoints(density);
      return true;
    }

    private void CreateTopoPoints(int density)
    {
      // The points from the previous Create are deleted before new ones are made, so repeated
      // calls do not stack points in the document.
      DeletePreviousPoints();

      _topoPoints = CreateNewPoints(density);

      HighlightTopoPoints();
    }


    private void HighlightTopoPoints()
    {
      foreach (var point in _topoPoints)
      {
        point.Highlight();
      }
    }

    private IList<ITopoPoint> CreateNewPoints(int density)
    {

      var flatCurves = _topoManager.GetFlatCurves();
      return
         GetMidPoints(_mainCurve, density, flatCurves)
        .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();
    }

    private void DeletePreviousPoints()
    {
      _topoPointsDeleter.Delete(_doc, _topoPoints);
    }
    IList<ITopoPoint> IInsertMidPointsPreviewCreator.GetPoints()
    {
      return _topoPoints;
    }

    private void CreateMainCurve(IList<XYZ> points, double arcCurve)
    {
      // An arcCurve within 0.001 of zero gives a straight line.
      _mainCurve = IsLine(arcCurve) ? CreateLineCurve(points) : CreateAcrCurve(points, arcCurve);
      if (_mainCurve == null) return;
      _interfaceManager.SetLineStyle(_mainCurve, InnerLineStyle.Inner);
      // While the shape is still live it is reused, so repeated Create calls replace the geometry
      // of one element instead of adding elements.
      _mainDirectShape = GetOrCreateMainDirectShape();
      _directShapeCreator.SetShapeForAbsoluteVisibility(_mainDirectShape, new List<GeometryObject>{_mainCurve});
    }

    private IList<XYZ> GetMidPoints(Curve mainCurve, int density, IList<Curve> flatCurves)
    {
      // The crossings are read as normalized curve parameters, with 0 at the start and 1 at the
      // end. When none lies inside the curve, the points are spread evenly.
      var doubles = _linesIntersector.GetIntersectionPoints(flatCurves,mainCurve);
      if (!CheckIsAnyMidPoints(doubles)) return CreateMidPoints(mainCurve, density);
      var bounds = new[] { 0.0 }.Concat(doubles).Concat(new[] { 1.0 }).ToList();
      // Example: with density 3 and one crossing at 0.5, the bounds are [0, 0.5, 1] and each
      // segment gets 2 inner points. That gives 0, 0.167, 0.333, 0.5, 0.667, 0.833 and 1, which is
      // 7 points.
      return CreateMidPointsForInter(mainCurve, bounds, density -1);

    }

    private IList<XYZ> CreateMidPointsForInter(Curve mainCurve, IList<double> doubles, int density)
    {
      var points = new List<XYZ>();
      for (int i = 1; i < doubles.Count; i++)
      {
        var doubleValue = doubles[i];
        var start = doubles[i - 1];
        // Segments shorter than 0.01 in parameter are skipped, such as a crossing right at an end.
        if (Math.Abs(start - doubleValue)< 0.01) continue;
        var step = (doubleValue - start) / (density + 1);
        var pointsRange = Enumerable.Range(0, density + 1).Select(s => start + step * s)
          .Select(s => mainCurve.Evaluate(s, true)).ToList();
        pointsRange.Add(mainCurve.Evaluate(doubleValue, true));
        // The first point of a segment matches the last point of the one before it, so it is
        // dropped to avoid a duplicate.
        if (points.Count > 0 && points[points.Count - 1].IsAlmostEqualTo(pointsRange[0])) pointsRange.RemoveAt(0);
        points.AddRange(pointsRange);
      }

      return points;
    }

    private bool CheckIsAnyMidPoints(IList<double> doubles)
    {
      // Crossings within 0.01 of either end do not count as splitting the curve.
      return doubles.Any(x => x is > 0.01 and < 0.99);
    }
    private IList<XYZ> CreateMidPoints(Curve mainCurve, int density)
    {
      // Example: density 3 gives step 0.25 and points at 0, 0.25, 0.5 and 0.75, plus the end
      // point, which is 5 points. Density 0 gives only the two ends.
      var step = 1.0 / (density + 1);

      var points = Enumerable.Range(0, density + 1).Select(s => step * s)
        .Select(s => mainCurve.Evaluate(s, true)).ToList();
      points.Add(mainCurve.GetEndPoint(1));
      return points;
    }

    private DirectShape GetOrCreateMainDirectShape()
    {
      if (!IsValid()) return CreateDirestShape();
      return _mainDirectShape;
    }

    private DirectShape CreateDirestShape()
    {
      var result = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
      _directShapeCreator.SetPresentationType(result, true);
      return result;
    }

    private Curve CreateAcrCurve(IList<XYZ> points, double arcCurve)
    {
      // Arc.Create passes through its third point. That point is offset from the chord midpoint,
      // horizontally and perpendicular to the chord, by arcCurve times half the chord. The sign of
      // arcCurve picks the side. Example: for (0,0,0), (10,0,0) and arcCurve 1, the offset is 5
      // toward -Y, giving (5,-5,0), so the arc is a half circle.
      var a = points[1] - points[0];
      var mid = (points[0] + points[1]) / 2;
     var normal = XYZ.BasisZ.CrossProduct(a).Normalize();
      var distance = (mid - points[0]).GetLength();
      var center = mid - normal * arcCurve * distance;
      return Arc.Create(points[0], points[1], center);


    }


    private Curve CreateLineCurve(IList<XYZ> points)
    {
      return Line.CreateBound(points[0], points[1]);
    }

    private bool IsLine(double arcCurve)
    {
      return Math.Abs(arcCurve) < 0.001;
    }
    public void Delete()
    {
      // Does nothing when the shape is missing or already deleted. A deleted element is no longer
      // a valid object, so the next Create makes a new shape.
      if(IsValid()) _doc.Delete(_mainDirectShape.Id);

    }

    /// <summary>
    /// The shape counts as usable only when it is set, still a live object, and has a real element
    /// id.
    /// </summary>
    private bool IsValid()
    {
      if (_mainDirectShape == null) return false;
      if (!_mainDirectShape.IsValidObject) return false;
      return !_mainDirectShape.Id.Equals(ElementId.InvalidElementId);
    }
    public void Init(Document doc)
    {
      _doc = doc;
      _topoPoints = new List<ITopoPoint>();
    }

    public void ResetTopoPoints()
    {
      _topoPoints = new List<ITopoPoint>();
    }

    public void ResetMainCurve()
    {
      DeleteMainCurve();
    }
    private void DeleteMainCurve()
    {
      if (!IsValid()) return;
      _doc.Delete(_mainDirectShape.Id);
    }
    public void DeleteTopoPoints()
    {
      // Unlike ResetTopoPoints, this removes the points from the document but keeps the list.
      _topoPointsDeleter.Delete(_doc, _topoPoints);
    }

    public void SetIniPoints(IList<XYZ> points)
    {
      _points = points;
    }

    public void ResetIniPoints()
    {
      _points = new List<XYZ>();
    }
    
  }
}
