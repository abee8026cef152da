/*
 * Acts as a selection filter that, whenever Revit asks about a reference under the cursor,
 * projects the hovered point onto the active view's sketch plane and has the point picker
 * highlight there. Elements are accepted by the element filter built by the factory. A highlight
 * runs in its own transaction, and only when the projected point has moved at least 1 unit in plan
 * from the last highlighted point, which is kept in _lastXyz.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

// ReSharper disable ReplaceWithFieldPattern
// ReSharper disable TemplateIsNotCompileTimeConstantProblem
// ReSharper disable WrongNamespace

/// <summary>
/// Используется, чтобы подчеркнуть линию при наведении мыши.
/// </summary>
internal sealed class SketchPlaneFilter : ISelectionFilter {
    public SketchPlaneFilter(UIDocument uiDocument, IPointPicker handler, ISelectionFilterFactory typeSelectionFilterFactory) {
        _uiDocument = uiDocument;
        _document = uiDocument.Document;
        _handler = handler;
        _elementFilter = typeSelectionFilterFactory.CreateElementFilter();
    }

    public bool AllowElement(Element elem) {
        return _elementFilter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ position) {
        // Always returns true; the reference's global point is only used to drive the highlight.
        processXYZ(reference.GlobalPoint);

        return true;
    }

    private void processXYZ(XYZ xyz) {
        // A missing global point, a view without a sketch plane, or a view direction nearly
        // parallel to the plane leaves the highlight unchanged.
        if(xyz == null) {
            return;
        }

        var correctedXyz = getCorrectXyz(xyz);
        if(correctedXyz == null) {
            return;
        }

        if(isSimilarToOld(correctedXyz)) {
            return;
        }

        // Stored before the transaction, so later hovers are compared against the point just
        // highlighted.
        _lastXyz = correctedXyz;

        var transaction = new Transaction(_document);

        try {
            transaction.Start("Найти линию под курсором");
            _handler.Highlight(correctedXyz);
            transaction.Commit();
        } finally {
            transaction.Dispose();
        }
    }

    private XYZ getCorrectXyz(XYZ xyz) {
        var sketchPlane = _uiDocument.ActiveGraphicalView.SketchPlane;
        if(sketchPlane == null) {
            return null;
        }
        var plane = sketchPlane.GetPlane();
        var transform = calculatePlaneTransform(plane);
        var tranformedPoints = new List<XYZ> {
            xyz, xyz + _uiDocument.ActiveGraphicalView.ViewDirection
        }.Select(transform.Inverse.OfPoint);
        var orderedPoints = tranformedPoints.OrderBy(o => o.Z).ToList();

        // Если линия почти параллельна плоскости SketchPlane полностью, то она не будет выбрана.
        if(Math.Abs(orderedPoints[1].Z - orderedPoints[0].Z) < 0.001) {
            return null;
        }

        // The fraction of the step between the two local points that reaches Z = 0 gives the point
        // on the plane.
        double percent = (0 - orderedPoints[0].Z) / (orderedPoints[1].Z - orderedPoints[0].Z);

        var transformedXyz = orderedPoints[0] + (orderedPoints[1] - orderedPoints[0]).Normalize()
                             * orderedPoints[0].DistanceTo(orderedPoints[1]) * percent;

        return transform.OfPoint(transformedXyz);
    }

    private Transform calculatePlaneTransform(Plane plane) {
        var transform = Transform.Identity;

        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisZ = plane.Normal;
        transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();

        return transform;
    }

    private bool isSimilarToOld(XYZ xyz) {
        if(_lastXyz == null) {
            return false;
        }

        // Compares only X and Y. For example, last (0, 0, 5) and new (0.6, 0.6, 20) are about 0.85
        // apart in plan, which is under 1, so no new highlight is made.
        return convert(_lastXyz).DistanceTo(convert(xyz)) < 1;
    }

    private XYZ convert(XYZ xyz) {
        return new XYZ(xyz.X, xyz.Y, 0);
    }

    private readonly Document _document;
    private readonly IPointPicker _handler;
    private XYZ _lastXyz = null!;
    private readonly UIDocument _uiDocument;
    private readonly ElementFilter _elementFilter;
}
