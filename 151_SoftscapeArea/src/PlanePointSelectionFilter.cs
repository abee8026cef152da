/*
 * Acts as the pick filter during point picking. It accepts elements of the import object styles
 * category or ids given through SetAllowedIds, which must be called before picking. Each reference
 * the cursor offers has its hit point projected onto the active view's sketch plane along the view
 * direction. A projected point at least one unit away in XY from the last one is sent to the
 * IPointSink's RefreshPreview inside a transaction of its own.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed class PlanePointSelectionFilter : ISelectionFilter
{
    private IList<ElementId> _idsUnderlays;
    
    private readonly Document _doc;
    
    private readonly IPointSink _converter;

    private XYZ _lastPickedPoint;

    private readonly UIDocument _uiDoc;
    
    private readonly ElementCategoryFilter _categoryFilter;

    public PlanePointSelectionFilter(UIDocument uiDoc, IPointSink converter)
    {
        _uiDoc = uiDoc;
        _doc = uiDoc.Document;
        _converter = converter;
        _categoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_ImportObjectStyles);
    }

    internal void SetAllowedIds(ICollection<ElementId> underlayIds)
    {
        // Null and invalid ids are dropped, and a null collection gives an empty list.
        _idsUnderlays = underlayIds != null 
            ? underlayIds.Where(l => l != null && l != ElementId.InvalidElementId).ToList() 
            : new List<ElementId>();
    }

    public bool AllowElement(Element elem)
    {
        return _categoryFilter.PassesFilter(elem) || _idsUnderlays.Contains(elem.Id);
    }
    
    public bool AllowReference(Reference reference, XYZ p)
    {
        // The method always returns true after the preview side effect, so no reference is
        // rejected here.
        var point = reference.GlobalPoint;
        PerformMagnetic(point);
        return true;
    }

    /// <summary>
    /// Статическая привязка (привязка по направлению курсора к 3д геометрии)
    /// </summary>
    private void PerformMagnetic(XYZ point)
    {
        if(point is null) return;
        var projectedPoint = GetFormViewProjectedPoint(point);
        if(IsProjectedPointTooClose(projectedPoint)) return;
        _lastPickedPoint = projectedPoint;
        // The preview changes the document, which needs an open transaction; it is committed at
        // once, and disposing it in finally rolls it back if Start or RefreshPreview throws.
        var transaction = new Transaction(_doc);
        try
        {
            transaction.Start(ResourceStrings.ahr(-1037880098));
            _converter.RefreshPreview(projectedPoint);
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private XYZ GetFormViewProjectedPoint(XYZ point)
    {
        var plane = _uiDoc.ActiveGraphicalView.SketchPlane.GetPlane();
        // In plane-local coordinates Z is the signed distance from the sketch plane, which is all
        // the projection uses.
        var transform = GetViewPlaneTransorm(plane);
        var curvePoints = new List<XYZ>
        {
            point,
            point + _uiDoc.ActiveGraphicalView.ViewDirection
        }.Select(x => transform.Inverse.OfPoint(x)).ToList();
        // This intersects the line through the point along ViewDirection with local Z 0. If the
        // ends have Z of -2 and 1, line is 3 and multiplicator is 2/3, and moving 2/3 of the way
        // from the lower end lands at Z 0. A line almost parallel to the plane returns null.
        var ordered = curvePoints.OrderBy(x => x.Z).ToList();
        var line = ordered[1].Z - ordered[0].Z;
        if (Math.Abs(line) < 0.001) return null;
        var zCoord = (0 - ordered[0].Z);
        var multiplicator =  zCoord / line;
        var newDir = (ordered[0] + (ordered[1] - ordered[0]).Normalize()* ordered[0].DistanceTo(ordered[1]) * multiplicator);
        return transform.OfPoint(newDir);
    }

    private Transform GetViewPlaneTransorm(Plane plane)
    {
        var defaultTransform = Transform.Identity;
        defaultTransform.Origin = plane.Origin;
        defaultTransform.BasisX = plane.XVec;
        defaultTransform.BasisZ = plane.Normal;
        defaultTransform.BasisY = defaultTransform.BasisX.CrossProduct(defaultTransform.BasisZ).Normalize();
        return defaultTransform;
    }
    
    
    private bool IsProjectedPointTooClose(XYZ point)
    {
        // Distance is measured in XY only, against a threshold of 1 internal unit.
        return _lastPickedPoint != null && Flatten(_lastPickedPoint).DistanceTo(Flatten(point)) < 1;
    }

    private XYZ Flatten(XYZ point)
    {
        // A null point is treated as the origin.
        if (point == null)
        {
            point = new XYZ();
        }

        return new XYZ(point.X, point.Y, 0);
        
    }
}
