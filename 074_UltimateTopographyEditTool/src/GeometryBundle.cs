/*
 * Bundles a list of Revit geometry objects with a surface kind, a flag and an elevation, and turns
 * the geometry into one flat list of sample points raised by that elevation. GetPoints expands
 * each object in turn: a point gives its coordinate, a curve gives its tessellation, a line at or
 * above the length limit gives eleven evenly spaced samples, and anything else gives nothing.
 * Every sample is then lifted by the same translation.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType; // SurfaceKind is 161's TopoElemType under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class GeometryBundle
{

  private readonly IList<GeometryObject> geometries;
  private readonly SurfaceKind kind;
  private readonly bool flagged;
  private Transform offset;

  public GeometryBundle(IList<GeometryObject> geometries,
                        SurfaceKind kind,
                        double elevation,
                        bool flagged)
  {
    this.geometries = geometries;
    this.kind = kind;
    // Stored as a translation along Z so GetPoints can lift every sample with one call; an
    // elevation of 3 moves (1, 2, 0) to (1, 2, 3).
    offset = Transform.CreateTranslation(XYZ.BasisZ * elevation);
    this.flagged = flagged;
  }

  public IList<GeometryObject> GetGeometries()
  {
    return geometries;
  }

  public SurfaceKind GetKind()
  {
    return kind;
  }

  public bool IsFlagged()
  {
    return flagged;
  }

  public bool HasGeometries()
  {
    return GetGeometries().Any();
  }

  public static GeometryBundle CreateEmpty()
  {
    // Zero elevation makes the offset leave points where they are, and the empty list makes
    // HasGeometries false.
    return new GeometryBundle(new List<GeometryObject>(), default(SurfaceKind), 0, false);
  }

  public IList<XYZ> GetPoints()
  {
    return GetGeometries().SelectMany(GetObjectPoints).Select(offset.OfPoint).ToList();
  }

  private IList<XYZ> GetObjectPoints(GeometryObject geometryObject)
  {
    if (geometryObject is Curve curve)
    {
      return GetCurvePoints(curve);
    }

    if (geometryObject is Point point)
    {
      return GetEndPoints(point);
    }

    // Geometry that is neither a curve nor a point, such as a face or a solid, contributes no
    // points rather than failing.
    return new List<XYZ>();
  }

  private IList<XYZ> GetEndPoints(Point point)
  {
    return new List<XYZ>() { point.Coord };
  }

  private IList<XYZ> GetCurvePoints(Curve curve)
  {
    if (curve is Line line)
    {
      return GetLinePoints(line);
    }

    return curve.Tessellate();
  }

  private IList<XYZ> GetLinePoints(Line line)
  {
    if (line.Length < 5.74712643678161)
    {
      return line.Tessellate();
    }

    const int sampleCount = 10;
    // Parameters 0, 0.1, ... 0.9 are normalized along the line; adding the end point at parameter
    // 1 gives 11 points in all.
    IList<XYZ> points = Enumerable.Range(0, sampleCount).Select(index => line.Evaluate((double)index / sampleCount, true)).ToList();
    points.Add(line.GetEndPoint(1));
    return points;
  }
}
