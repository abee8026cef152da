/*
 * Snaps a hovered point onto the active view's sketch plane and passes it to the point editor.
 * Element checks run any pending point-selector work and then the element filter. Reference checks
 * project the reference's global point along the view direction onto the plane. A result within
 * one unit of the last point in plan is skipped; otherwise the point is edited and the view is
 * regenerated and refreshed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SketchPlaneSnapFilter : ISelectionFilter
{
    private readonly Document _document;
    private readonly IPointEditor _pointEditor;
    private XYZ _lastPoint;
    private readonly UIDocument _uiDocument;
    private readonly ElementFilter _filter;
    private readonly IPointSelectorEventHandler _pointSelectorEventHandler;

    public bool AllowElement(Element elem)
    {
        if(_pointSelectorEventHandler.HasPendingSelection())
            _pointSelectorEventHandler.HandlePendingSelection();
        return _filter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ point)
    {
        // The reference's GlobalPoint is used rather than the point argument, and every reference
        // is accepted.
        UpdatePoint(reference.GlobalPoint);
        return true;
    }

    private void UpdatePoint(XYZ point)
    {
        if(point == null)
            return;
        var projected = ProjectOnSketchPlane(point);
        if(projected == null || IsNearLastPoint(projected))
            return;
        _lastPoint = projected;
        _pointEditor.EditPoint(projected);
        // Regenerating and refreshing show the edited point while the pick is still running.
        _document.Regenerate();
        _uiDocument.RefreshActiveView();
    }

    private XYZ ProjectOnSketchPlane(XYZ point)
    {
        var sketchPlane = _uiDocument.ActiveGraphicalView.SketchPlane;
        if(sketchPlane == null)
            return null;
        var plane = sketchPlane.GetPlane();
        var transform = ToTransform(plane);
        var toLocal = transform.Inverse;
        var points = new List<XYZ> { point, point + _uiDocument.ActiveGraphicalView.ViewDirection }
            .Select(toLocal.OfPoint)
            .OrderBy(p => p.Z)
            .ToList();
        // A local Z change under 0.001 means the view direction lies in the plane, so there is no
        // intersection.
        if(Math.Abs(points[1].Z - points[0].Z) < 0.001)
            return null;
        // Solves for local Z = 0 on the line through both points. With local Z of -0.5 and 0.5 the
        // factor is 0.5, which gives the midpoint. The factor may fall outside 0..1, extending the
        // line past either point.
        var factor = (0 - points[0].Z) / (points[1].Z - points[0].Z);
        var local = points[0] + (points[1] - points[0]).Normalize() * points[0].DistanceTo(points[1]) * factor;
        return transform.OfPoint(local);
    }

    private Transform ToTransform(Plane plane)
    {
        var transform = Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisZ = plane.Normal;
        transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();
        return transform;
    }

    private bool IsNearLastPoint(XYZ point)
    {
        if(_lastPoint == null)
            return false;
        // Only X and Y count. (0,0,5) and (0.6,0.6,9) are about 0.85 apart, so the new point is
        // skipped despite the height change.
        return Flatten(_lastPoint).DistanceTo(Flatten(point)) < 1;
    }

    private XYZ Flatten(XYZ point)
    {
        return new XYZ(point.X, point.Y, 0);
    }
}
