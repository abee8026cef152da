/*
 * Chooses and runs a drawing tool for curve references at a point. For the align and snap options
 * with several references, only open bound curves ending at the point are kept. A single remaining
 * reference picks a tool by its curve type. Snap with several uses CurveSnapTool. Otherwise the
 * reference whose projection is nearest the point along X or Y wins. Nothing runs when filtering
 * leaves no references or the curve type has no tool.
 */
using CurveDrawerNS.Utils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveReferenceResolver : IReferenceAligner
{
    private readonly IDirectShapeManager directShapeManager;

    public CurveReferenceResolver(IDirectShapeManager directShapeManager)
    {
        this.directShapeManager = directShapeManager;
    }

    public void AlignReferences(UIApplication uiApp, IList<Reference> references, XYZ point, DrawOptions options)
    {
        IList<Reference> filteredReferences = FilterReferences(references, point, options);
        if (filteredReferences.Count == 0)
            return;
        CurveDrawingTool3 tool = GetTool(filteredReferences, options, point);
        if (tool == null)
            return;
        tool.Execute(uiApp, filteredReferences, point, options);
    }

    private IList<Reference> FilterReferences(IList<Reference> references, XYZ point, DrawOptions options)
    {
        // Fewer than two references, or an option other than AlignToX, AlignToY or Snap, passes
        // through as an unfiltered copy.
        if (references.Count < 2)
            return references.ToList();
        bool isAligning = options.Equals(DrawOptions.AlignToX) || options.Equals(DrawOptions.AlignToY) || options.Equals(DrawOptions.Snap);
        if (!isAligning)
            return references.ToList();
        List<Curve> curves = references.Select(directShapeManager.FindCurve).ToList();
        List<Curve> touchingCurves = curves.Where(IsOpenBoundCurve).Where(c => HasEndPointAt(c, point)).ToList();
        // Positions in curves match positions in references, so IndexOf maps each kept curve back
        // to its reference.
        List<int> indices = touchingCurves.Select(c => curves.IndexOf(c)).ToList();
        return indices.Select(i => references[i]).ToList();
    }

    private bool IsOpenBoundCurve(Curve curve)
    {
        if (!curve.IsBound)
            return false;
        if (CurveExtensions.IsClosedCurve(curve))
            return false;
        return true;
    }

    private bool HasEndPointAt(Curve curve, XYZ point)
    {
        // Uses IsAlmostEqualTo's default tolerance, so an endpoint need not match the point
        // exactly.
        bool b = new XYZ[] { curve.GetEndPoint(0), curve.GetEndPoint(1) }.Any(p => p.IsAlmostEqualTo(point));
        return b;
    }

    private CurveDrawingTool3 GetTool(IList<Reference> references, DrawOptions options, XYZ point)
    {
        if (references.Count == 1)
            return GetTool(references.FirstOrDefault());
        if (options.Equals(DrawOptions.Snap))
            return new CurveSnapTool();
        // AlignToX compares X (index 0), and any other option compares Y. Example: at point X 5,
        // projections at X 5.5 and 4.9 differ by 0.5 and 0.1, so the second reference wins.
        int axisIndex = options.Equals(DrawOptions.AlignToX) ? 0 : 1;
        Reference closest = references
            .OrderBy(r => Math.Abs(directShapeManager.FindCurve(r).Project(point).XYZPoint[axisIndex] - point[axisIndex]))
            .FirstOrDefault();
        return GetTool(closest);
    }

    /// <summary>
    /// Line, Arc and Ellipse each have their own tool, and both spline kinds share one. Any other
    /// curve gives null.
    /// </summary>
    private CurveDrawingTool3 GetTool(Reference reference)
    {
        Curve curve = directShapeManager.FindCurve(reference);
        if (curve is Line)
            return new LineEndpointTool();
        if (curve is Arc)
            return new ArcCurveTool();
        if (curve is Ellipse)
            return new EllipseCurveTool();
        if (curve is HermiteSpline || curve is NurbSpline)
            return new CurveEndpointSelector();
        return null;
    }
}
