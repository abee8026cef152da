/*
 * Creates construction curves as halftone generic-model direct shapes in the active view, and
 * remembers their ids so DeleteCreatedShapes can remove them. AddCurvesAt draws a four-line cross
 * through a point. AddCurvesBetween draws arcs joining two points, each tangent to a curve from
 * the shape manager that starts or ends at one of those points. Both paths go through
 * CreateShapes, which styles each curve for the view scale, halftones the shape and sets a
 * sketch-mode option. Creating and deleting elements needs an open transaction on the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class SketchCurveCreator : DocumentPointWriter
{
    private readonly IElementProcessor _styleProcessor;
    private readonly IDirectShapeManager _shapeManager;
    private IList<ElementId> _createdIds;
    /// <summary>
    /// The cross directions are X, Y and the two 45-degree diagonals in the XY plane, each of unit
    /// length.
    /// </summary>
    private IList<XYZ> _directions = new List<XYZ>
    {
        XYZ.BasisX,
        XYZ.BasisY,
        new XYZ(1d, 1d, 0d).Normalize(),
        new XYZ(1d, -1d, 0d).Normalize()
    };

    public SketchCurveCreator(IElementProcessor styleProcessor, IDirectShapeManager shapeManager)
    {
        _styleProcessor = styleProcessor;
        _shapeManager = shapeManager;
        _createdIds = new List<ElementId>();
    }

    public void AddCurvesAt(Autodesk.Revit.UI.UIDocument uiDocument, XYZ point)
    {
        IList<Curve> curves = CreateCrossCurves(point);
        IList<ElementId> ids = CreateShapes(curves, uiDocument);
        // Ids accumulate across calls until DeleteCreatedShapes runs.
        _createdIds = _createdIds.Concat(ids).ToList();
    }

    private IList<ElementId> CreateShapes(IList<Curve> curves, Autodesk.Revit.UI.UIDocument uiDocument)
    {
        View view = uiDocument.ActiveGraphicalView;
        int scale = view.Scale;
        // The style is chosen once per call from the view's scale and applied to every curve
        // before it becomes a shape.
        ElementId styleId = _styleProcessor.Process(scale);
        var ids = new List<ElementId>();

        foreach (Curve curve in curves)
        {
            curve.SetGraphicsStyleId(styleId);
            DirectShape shape = DirectShape.CreateElement(uiDocument.Document, new ElementId(BuiltInCategory.OST_GenericModel));
            ids.Add(shape.Id);
            shape.SetShape(new List<GeometryObject> { curve });
            SetHalftone(view, shape);
            SetSketchMode(shape, true);
        }

        return ids;
    }

    private IList<Curve> CreateCrossCurves(XYZ point)
    {
        return _directions.Select(direction => CreateLine(point, direction)).ToList();
    }

    private Curve CreateLine(XYZ point, XYZ direction)
    {
        // Each cross line spans 3000 units on either side of the point, 6000 in total, centered on
        // it.
        Curve line = Line.CreateBound(point - direction * 3000d, point + direction * 3000d);
        return line;
    }

    public void AddCurvesBetween(Autodesk.Revit.UI.UIDocument uiDocument, XYZ startPoint, XYZ endPoint)
    {
        IList<Curve> curves = CreateConnectingCurves(startPoint, endPoint);
        IList<ElementId> ids = CreateShapes(curves, uiDocument);
        _createdIds = _createdIds.Concat(ids).ToList();
    }

    private IList<Curve> CreateConnectingCurves(XYZ startPoint, XYZ endPoint)
    {
        IList<XYZ> startTangents = GetTangentsAt(startPoint);
        IList<XYZ> endTangents = GetTangentsAt(endPoint);

        // Arcs are tried from both ends: from the start along each tangent found there toward the
        // end, and from the end along each tangent found there toward the start. Arcs the builder
        // returns as null are dropped. For example, if one curve ends at the start point and none
        // touch the end point, at most one arc results.
        List<Curve> fromStart = startTangents
            .Select(tangent => CreateArc(startPoint, tangent, endPoint))
            .Where(curve => curve != null)
            .ToList();
        List<Curve> fromEnd = endTangents
            .Select(tangent => CreateArc(endPoint, tangent, startPoint))
            .Where(curve => curve != null)
            .ToList();

        return fromStart.Concat(fromEnd).ToList();
    }

    private Curve CreateArc(XYZ start, XYZ tangent, XYZ end)
    {
        Curve arc = new TangentArcBuilder(start, tangent, end).BuildArc();
        return arc;
    }

    private IList<XYZ> GetTangentsAt(XYZ point)
    {
        // Every curve is checked at both of its ends, so a curve touching the point at both ends
        // contributes two tangents.
        IList<Curve> curves = _shapeManager.GetAllCurves();

        List<XYZ> endTangents = curves
            .Select(curve => GetEndTangent(curve, point))
            .Where(tangent => tangent != null)
            .ToList();
        List<XYZ> startTangents = curves
            .Select(curve => GetStartTangent(curve, point))
            .Where(tangent => tangent != null)
            .ToList();

        return endTangents.Concat(startTangents).ToList();
    }

    private XYZ GetEndTangent(Curve curve, XYZ point)
    {
        try
        {
            XYZ end = curve.GetEndPoint(1);
            // The point counts as this curve's end only within 1e-05; any farther and no tangent
            // is returned.
            if (point.DistanceTo(end) > 1e-05) { return null; }

            // The first derivative at the end parameter points along the curve's travel, so the
            // normalized result continues the curve beyond its end.
            return curve.ComputeDerivatives(curve.GetEndParameter(1), false).BasisX.Normalize();
        }
        catch
        {
            return null;
        }
    }

    private XYZ GetStartTangent(Curve curve, XYZ point)
    {
        try
        {
            XYZ start = curve.GetEndPoint(0);
            if (point.DistanceTo(start) > 1e-05) { return null; }

            // At the start, the derivative is negated so that it also points away from the curve's
            // body. Curves that throw while being evaluated yield null and are skipped.
            return curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX.Negate().Normalize();
        }
        catch
        {
            return null;
        }
    }

    private void SetHalftone(View view, Element element)
    {
        // Views that disallow graphic overrides get no halftone, but the shape is still kept.
        if (!view.AreGraphicsOverridesAllowed()) { return; }

        OverrideGraphicSettings overrides = view.GetElementOverrides(element.Id);
        if (overrides is null) { return; }

        overrides.SetHalftone(true);
        view.SetElementOverrides(element.Id, overrides);
    }

    private void SetSketchMode(DirectShape shape, bool value)
    {
        // The option is set only when the application's version number is 2021 or higher.
        if (int.Parse(shape.Document.Application.VersionNumber) < 2021) { return; }

        DirectShapeOptions options = shape.GetOptions();
        if (options is null) { return; }

        // The option is written through a non-public instance property looked up by name, as 1 or
        // 0 from the bool. If the property is missing, only SetOptions runs, and any exception is
        // swallowed so shape creation carries on.
        PropertyInfo property = typeof(DirectShapeOptions).GetProperty("PROPERTY_NAME", BindingFlags.Instance | BindingFlags.NonPublic);
        try
        {
            if (property != null)
            {
                property.SetValue(options, Convert.ToInt32(value));
            }
            if (shape != null)
            {
                shape.SetOptions(options);
            }
        }
        catch (Exception)
        {
        }
    }

    public void DeleteCreatedShapes(Document document)
    {
        // Ids that are invalid or whose elements are gone are filtered out. The tracked list is
        // emptied before deletion, so a later call never sees these ids again.
        List<ElementId> toDelete = _createdIds.Where(id => IsValidElement(document, id)).ToList();
        _createdIds = new List<ElementId>();

        // When nothing is left to delete, Delete is not called.
        if (!ListHelper.HasItems(toDelete)) { return; }

        document.Delete(toDelete);
    }

    private bool IsValidElement(Document document, ElementId id)
    {
        if (id.Equals(ElementId.InvalidElementId)) { return false; }

        Element element = document.GetElement(id);
        // An element that was deleted or has become stale counts as invalid.
        return element != null && element.IsValidObject;
    }
}
