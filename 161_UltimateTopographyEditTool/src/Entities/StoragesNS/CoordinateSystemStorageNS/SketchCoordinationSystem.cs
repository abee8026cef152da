/*
 * Builds a frame from three sketch points and converts points and curves into and out of it. The
 * constructor derives a world-to-frame transform and its inverse and tags the three points with
 * their frame roles. GetPoints reports those points plus a fourth one that encodes the vertical
 * direction. SetVerticalDirection flips the frame's Z, and SaveToElements hands the whole system
 * to the storage service.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;

internal class SketchCoordinationSystem : ITopoElemCoordinateSystem
{
  /// <summary>
  /// Maps world coordinates into the frame; it holds the inverse of the frame built by
  /// CreateTransform.
  /// </summary>
  private readonly Transform _transform;

  /// <summary>
  /// Maps frame coordinates back to world and must be recomputed whenever _transform changes.
  /// </summary>
  private Transform _inversedTransform;

  private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;

  private readonly Document _doc;

  public SketchCoordinationPoint Origin { get; }

  public SketchCoordinationPoint XAxisPoint { get; }

  public SketchCoordinationPoint YAxisPoint { get; }

  public SketchCoordinationSystem(Document doc, SketchCoordinationPoint origin, SketchCoordinationPoint xAxisPoint, SketchCoordinationPoint yAxisPoint)
  {
    Origin = origin;
    XAxisPoint = xAxisPoint;
    YAxisPoint = yAxisPoint;
    _transform = CreateTransform();
    _inversedTransform = _transform.Inverse;
    _doc = doc;
    // The roles are written onto the passed-in point objects, so the caller's instances are
    // retagged.
    Origin.PointType = SketchPointType.FrameOrigin;
    YAxisPoint.PointType = SketchPointType.FrameYAxis;
    XAxisPoint.PointType = SketchPointType.FrameXAxis;
    _toposolidCoordinateSystemStorage = IoCContainer.ResolveMain<IToposolidCoordinateSystemStorage>();
  }

  private Transform CreateTransform()
  {
    // Example: origin (0,0,0), X point (2,0,0) and Y point (1,3,0) give BasisX (1,0,0), BasisZ
    // (0,0,1) and BasisY (0,1,0); the Y point only decides which way Z faces.
    XYZ xYZ = (YAxisPoint.Point - Origin.Point).Normalize();
    Transform result = Transform.Identity;
    result.Origin = Origin.Point;
    result.BasisX = (XAxisPoint.Point - Origin.Point).Normalize();
    result.BasisZ = result.BasisX.CrossProduct(xYZ).Normalize();
    result.BasisY = result.BasisZ.CrossProduct(result.BasisX).Normalize();
    // Returning the inverse makes _transform the world-to-frame mapping.
    return result.Inverse;
  }

  public XYZ TransformToSystem(XYZ point)
  {
    return _transform.OfPoint(point);
  }

  public XYZ TransformFromSystem(XYZ point)
  {
    return _inversedTransform.OfPoint(point);
  }

  public IList<SketchCoordinationPoint> GetPoints()
  {
    // The vertical direction is stored as a parameter on the origin's curve: 1.0 when Z matches
    // world up, otherwise 2.0, at elevation 0.
    double param = (_transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) ? 1.0 : 2.0);
    SketchCoordinationPoint item = new SketchCoordinationPoint(_doc.GetElement(Origin.CurveElementId) as CurveElement, param, 0.0)
    {
      PointType = SketchPointType.VerticalDirection
    };
    return new List<SketchCoordinationPoint> { Origin, XAxisPoint, YAxisPoint, item };
  }

  public void SaveToElements()
  {
    _toposolidCoordinateSystemStorage.SaveToElements(_doc, this);
  }

  public Curve TransformFromSystem(Curve line)
  {
    return line.CreateTransformed(_inversedTransform);
  }

  public void SetVerticalDirection(VerticalDirection verticalDirection)
  {
    if (verticalDirection == VerticalDirection.None)
    {
      return;
    }
    // Any Z basis that is not almost equal to world Z counts as Negative.
    VerticalDirection currentDirection = (_transform.BasisZ.IsAlmostEqualTo(XYZ.BasisZ) ? VerticalDirection.Up : VerticalDirection.Negative);
    if (currentDirection == verticalDirection)
    {
      return;
    }
    switch (verticalDirection)
    {
      case VerticalDirection.Up:
        _transform.BasisZ = XYZ.BasisZ;
        _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
        _inversedTransform = _transform.Inverse;
        break;
      case VerticalDirection.Negative:
        _transform.BasisZ = XYZ.BasisZ.Negate();
        _transform.Origin = new XYZ(_transform.Origin.X, _transform.Origin.Y, -_transform.Origin.Z);
        _inversedTransform = _transform.Inverse;
        break;
    }
  }

  public Curve TransformToSystem(Curve line)
  {
    return line.CreateTransformed(_transform);
  }
}
