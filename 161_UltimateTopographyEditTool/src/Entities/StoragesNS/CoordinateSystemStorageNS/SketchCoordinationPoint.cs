/*
 * Records where a point sits on a sketch curve element: the element id, the raw curve parameter,
 * and the evaluated point set to the given elevation, with a role that others can change.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;

internal class SketchCoordinationPoint
{
  public ElementId CurveElementId { get; }

  public double Param { get; }

  public XYZ Point { get; }

  public SketchPointType PointType { get; set; }

  public SketchCoordinationPoint(CurveElement curveElement, double param, double elevation)
  {
    CurveElementId = curveElement.Id;
    // Passing false makes Evaluate treat param as a raw curve parameter, not a normalized 0–1
    // fraction.
    Point = GeomUtils.SetElevation(curveElement.GeometryCurve.Evaluate(param, false), elevation);
    Param = param;
    PointType = SketchPointType.NewOne;
  }
}
