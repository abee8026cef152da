/*
 * Builds a containment tree of boundaries from the curves of a Revit sketch and answers point
 * queries on it. The constructor reads the sketch's document, turns its curve elements into
 * boundaries, links them into parent and child relations, and records the sketch plane's Z. Point
 * lookups project onto that Z and walk down from a top-level boundary to the innermost boundary
 * holding the point. RemoveNode edits the tree and the flat boundary list together.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SketchCurveGraph
{
    private Document document;
    private IList<Boundary> boundaries;
    private double levelZ;

    /// <summary>
    /// FetchDocument must run first, since FetchSketchCurves resolves element ids through the
    /// document field.
    /// </summary>
    public SketchCurveGraph(Sketch sketch)
    {
        FetchDocument(sketch);
        var sketchCurves = FetchSketchCurves(sketch);
        var boundaries = CreateBoundariesFromSketchCurves(sketchCurves);
        FetchRelationShips(boundaries);
        SetBoundaries(boundaries);
        levelZ = FetchLevelZ(sketch);
    }

    public IList<Boundary> GetNodes()
    {
        return boundaries;
    }

    private void SetBoundaries(IList<Boundary> a)
    {
        boundaries = a;
    }

    private double FetchLevelZ(Sketch sketch)
    {
        return sketch.SketchPlane.GetPlane().Origin.Z;
    }

    private IList<SketchCurve> FetchSketchCurves(Sketch sketch)
    {
        // Reference planes are also curve elements, so they are excluded explicitly; only the
        // remaining curve elements become SketchCurve wrappers.
        var result = sketch.GetAllElements()
            .Select(a => document.GetElement(a))
            .Where(a => a is CurveElement && !(a is ReferencePlane))
            .Cast<CurveElement>()
            .Select(a => new SketchCurve(a))
            .ToList();
        return result;
    }

    private void FetchDocument(Sketch sketch)
    {
        document = sketch.Document;
    }

    public Boundary FindNodeAt(XYZ point)
    {
        // Only the X and Y of the input are used; Z is replaced by the sketch plane's Z recorded
        // at construction.
        var xyz = new XYZ(point.X, point.Y, levelZ);
        var startBoundary = GetNodes()
            .Where(b => b.GetParent() is null)
            .FirstOrDefault(b => b.IsPointInside(xyz));
        if (startBoundary is null)
        {
            return null;
        }

        return FindInnerBoundary(startBoundary, xyz);
    }

    /// <summary>
    /// Descends one level per call into the first child containing the point and returns the
    /// deepest boundary reached. For example, if outer A holds B and B holds the point, the result
    /// is B, not A.
    /// </summary>
    private Boundary FindInnerBoundary(Boundary boundary, XYZ xyz)
    {
        var result = boundary.GetChildren()
            .FirstOrDefault(a => a.IsPointInside(xyz));
        if (result is null)
        {
            return boundary;
        }

        return FindInnerBoundary(result, xyz);
    }

    public void RemoveNode(Boundary boundary)
    {
        // The boundary must have a parent, since for a top-level boundary parent is null and this
        // call throws.
        var parent = boundary.GetParent();
        parent.RemoveChild(boundary);

        // The children of the removed boundary's children are handed to its parent, and the
        // boundary itself is dropped from the flat list.
        var childrenToReserve = boundary.GetChildren()
            .SelectMany(a => a.GetChildren())
            .ToList();
        parent.AddChildren(childrenToReserve);
        GetNodes().Remove(boundary);
    }
    
    public IList<Curve> GetAllCurves()
    {
        return GetNodes()
            .SelectMany(a => a.GiveCurves())
            .ToList();
    }
    
    public IList<SketchCurve> GetCurvesAt(XYZ a)
    {
        var result = GetNodes()
            .SelectMany(b => b.GetSketchCurves())
            .Where(c =>
            {
                // Only each curve's start point is compared, with the intersection snap
                // sensitivity used as the radius.
                var distance = c.CurveElement.StartPointToXYZ().DistanceTo(a);
                return distance < RevitSnapSettings.geometricSettingsManager.IntersectionApertureSettings.GetSnapSensitivity();
            })
            .ToList();
        return result;
    }
}
