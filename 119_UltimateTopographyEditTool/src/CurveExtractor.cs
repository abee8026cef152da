using System.Linq;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Extracts curves from geometry
/// </summary>
internal sealed class CurveExtractor : ICurveExtractor
{
    /// <summary>
    /// Extract curves from geometry object
    /// </summary>
    /// <param name="geometryObject">Geometry object</param>
    /// <returns>Curves from geometry</returns>
    public IEnumerable<Curve> ExtractCurves(GeometryObject geometryObject)
    {
        // Checks run in this order and the first matching type wins. Unknown types yield an empty
        // list, never null.
        if (geometryObject is Solid solid)
        {
            return GetCurves(solid);
        }
        if (geometryObject is Curve curve)
        {
            return GetCurves(curve);
        }
        if (geometryObject is GeometryElement element)
        {
            return GetCurves(element);
        }
        if (geometryObject is PolyLine polyLine)
        {
            return GetCurves(polyLine);
        }
        if (geometryObject is GeometryInstance geometryInstance)
        {
            return GetCurves(geometryInstance);
        }
        return new List<Curve>();
    }
    /// <summary>
    /// Get curves from instance geometry
    /// </summary>
    /// <param name="instance">Instance geometry</param>
    /// <returns>All geometry of object</returns>
    private IEnumerable<Curve> GetCurves(GeometryInstance instance)
    {
        // Symbol geometry is in the symbol's own coordinates; the instance transform is not
        // applied here.
        return instance.
            GetSymbolGeometry()
            .SelectMany(ExtractCurves);
    }
    /// <summary>
    /// Get curves from polyline geometry
    /// </summary>
    /// <param name="polyLine">Polyline geometry</param>
    /// <returns>All geometry of object</returns>
    private IEnumerable<Curve> GetCurves(PolyLine polyLine)
    {
        return GetCurves(polyLine.GetCoordinates());
    }
    /// <summary>
    /// Get curves from list of coordinates
    /// </summary>
    /// <param name="coordinates">List of coordinates</param>
    /// <returns>All geometry of object</returns>
    private IList<Curve> GetCurves(IList<XYZ> coordinates)
    {
        List<Curve> curves = new List<Curve>();
        // Fewer than two points give no segments.
        for (int index = 0; index < coordinates.Count - 1; index++)
        {
            Autodesk.Revit.DB.XYZ from = coordinates[index];
            // Points within 0.004 internal units of the current one are skipped. For example, A, B
            // (0.001 from A), C gives A–C and then B–C, because each index starts its own segment.
            Autodesk.Revit.DB.XYZ to = GetNextPoint(index, coordinates);
            if (to == null)
            {
                // Once no point farther than the tolerance remains, later points cannot start
                // segments either.
                break;
            }
            Line line = Line.CreateBound(from, to);
            curves.Add(line);
        }
        return curves;
    }
    /// <summary>
    /// Get next point for curve beyond current coordinate
    /// </summary>
    /// <param name="current">Current index</param>
    /// <param name="coordinates">List of coordinates</param>
    /// <returns>Next coordinate</returns>
    private Autodesk.Revit.DB.XYZ GetNextPoint(int current, IList<Autodesk.Revit.DB.XYZ> coordinates)
    {
        Autodesk.Revit.DB.XYZ currentPoint = coordinates[current];
        for (int index = current + 1; index < coordinates.Count; index++)
        {
            Autodesk.Revit.DB.XYZ anotherPoint = coordinates[index];
            // The tolerance keeps Line.CreateBound from receiving points closer than Revit allows.
            if (currentPoint.DistanceTo(anotherPoint) > 0.004)
            {
                return anotherPoint;
            }
        }
        return null;
    }
    /// <summary>
    /// Get curves from geometry element
    /// </summary>
    /// <param name="geometryElement">Element geometry</param>
    /// <returns>All geometry of object</returns>
    private IEnumerable<Curve> GetCurves(GeometryElement geometryElement)
    {
        // Nested elements and instances are expanded recursively through ExtractCurves.
        return geometryElement
            .SelectMany(ExtractCurves);
    }
    /// <summary>
    /// Get curves from curve geometry
    /// </summary>
    /// <param name="curve">Curve geometry</param>
    /// <returns>All geometry of object</returns>
    private IEnumerable<Curve> GetCurves(Curve curve)
    {
        return new List<Curve>() { curve };
    }
    /// <summary>
    /// Get curves from solid geometry
    /// </summary>
    /// <param name="solid">Solid geometry</param>
    /// <returns>All geometry of object</returns>
    private IEnumerable<Curve> GetCurves(Solid solid)
    {
        // Each edge is returned once, even when two faces share it.
        return solid
            .Edges
            .Cast<Edge>()
            .Select(x => x.AsCurve());
    }
}
