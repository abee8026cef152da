/*
 * Gives live feedback while the user picks in a Revit view. Each element check first runs any
 * pending point-selector work, then rejects elements in unsupported views and the preview point
 * itself. In relative elevation mode only marked elements are accepted, and each other element
 * redraws a mesh under the cursor on the DirectShape made by CreatePreviewShape. Otherwise top and
 * bottom views accept everything and other views filter by category. Reference checks move the
 * preview point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

// this selection filter is used when picking meshes in Revit View
internal sealed partial class ElevationPickFilter : ISelectionFilter
{
    private readonly ElementId _directShapeOtId;
    private System.Drawing.Point _lastCursorPosition;
    private readonly ElementCategoryFilter _filter;
    private readonly UIDocument _tUiDoc;
    private readonly ISelectionFilterFactory _selectionFilters;
    private readonly ITopographyElement _topographyElement;
    private readonly IScreenPointConverter _screenPointConverter;
    private DirectShape _directShape;
    private readonly IMarkable _markable;
    private readonly IPointSelectorEventHandler _pointSelectorEventHandler;
    private readonly IToolCommandHandler _toolCommandHandler;

    /// <summary>
    /// Must run inside an open transaction before any relative-mode pick, because GetMesh writes
    /// into this shape; marking it lets AllowElement accept it later.
    /// </summary>
    public void CreatePreviewShape(Document doc)
    {
        _directShape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        _markable.Set(_directShape);
    }

    public bool AllowElement(Element elem)
    {
        if(_pointSelectorEventHandler.HasPendingSelection())
            _pointSelectorEventHandler.HandlePendingSelection();

        if(!CanUse())
            return false;
        // The preview point element is rejected so the pick never lands on its own marker.
        if(ServiceContainer.GetPointPreview().GetPreviewId().Equals(elem.Id))
            return false;

        if(ServiceContainer.GetElevationSettings().GetElevationType() == UltimateTopographyEditTool.Common.EnumsNS.ElevationType.Relative)
            return GetMesh(elem);
        return Allow(elem);
    }

    /// <summary>
    /// Accepts only marked elements. For any other element it rebuilds the preview mesh at the
    /// cursor and returns false, so the pick keeps going while the preview follows the cursor.
    /// </summary>
    private bool GetMesh(Element elem)
    {
        if(_markable.IsMarked(elem))
            return true;

        var point = _screenPointConverter.ToModelPoint(_tUiDoc, Cursor.Position);
        if(point == null)
            return false;
        var viewDirection = _tUiDoc.ActiveGraphicalView.ViewDirection.Negate().Normalize();
        // The ray starts 1000 units back from the cursor point along its own direction, so the
        // cursor point lies on the ray.
        var mesh = _topographyElement.CreateMesh(point - viewDirection * 1000, viewDirection);

        // A null mesh is dropped, leaving the shape empty rather than passing null into SetShape.
        _directShape.SetShape(new List<GeometryObject>(new List<GeometryObject> { mesh }.Where(x => x != null)));

        elem.Document.Regenerate();
        return false;
    }

    private bool CanUse()
    {
        return _selectionFilters.IsSupportedView(_tUiDoc.ActiveGraphicalView);
    }

    private bool Allow(Element elem)
    {
        if(AllowByCurrentView())
            return true;

        return _filter.PassesFilter(elem);
    }

    /// <summary>
    /// Top and bottom views, with view direction +Z or -Z, accept every element without the
    /// category check.
    /// </summary>
    private bool AllowByCurrentView()
    {
        var viewDirection = _tUiDoc.ActiveGraphicalView.ViewDirection.Normalize();
        return viewDirection.IsAlmostEqualTo(XYZ.BasisZ) || viewDirection.IsAlmostEqualTo(XYZ.BasisZ.Negate());
    }

    public bool AllowReference(Reference reference, XYZ point)
    {
        SetPoint(point);
        return true;
    }

    /// <summary>
    /// Returns true when the cursor moved less than 3 pixels on both axes. From (100,100) to
    /// (102,101) gives true, so SetPoint leaves the preview alone; (104,100) gives false and the
    /// preview moves.
    /// </summary>
    private bool IsCursorPositionChanged(System.Drawing.Point start, System.Drawing.Point end)
    {
        return Math.Abs(start.X - end.X) < 3 &&
               Math.Abs(start.Y - end.Y) < 3;
    }

    private void SetPoint(XYZ xyz)
    {
        if(IsCursorPositionChanged(_lastCursorPosition, Cursor.Position))
            return;
        _lastCursorPosition = Cursor.Position;
        ServiceContainer.GetPointPreview().ShowPreviewPoint(xyz);
    }
}
