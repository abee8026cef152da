/*
 * Keeps a single point-shaped DirectShape in the Generic Models category as a visible marker of an
 * entry point. SetEntryPoint(UIDocument) must be called first to bind the document and reset
 * state. A later call with a screen point picks a model point, projects it onto the active view's
 * sketch plane and moves the marker there, or deletes the marker when the projection returns null.
 * The marker's id is kept, so each placement reshapes the same element while it still exists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointMarkerTool : IEntryPointSetter
{
    private readonly IPointPicker2 _pointPicker;
    private readonly IPlaneConsumer _planeConsumer;

    private UIDocument _uiDocument;
    private Document _document;
    private ElementId _markerId;
    private XYZ _entryPoint;

    public PointMarkerTool(IPointPicker2 pointPicker, IPlaneConsumer planeConsumer)
    {
        _pointPicker = pointPicker;
        _planeConsumer = planeConsumer;
    }

    public void SetEntryPoint(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
        _document = uiDocument.Document;
        // After the id is reset, a marker made before this call is neither reused nor deleted by
        // this tool.
        _markerId = ElementId.InvalidElementId;
        _entryPoint = null;
    }

    public void SetEntryPoint(XYZ point)
    {
        _entryPoint = point;

        // The entry point is stored before the transaction opens, and creating or reshaping the
        // marker runs inside its own transaction.
        using (var trans = new Transaction(_document))
        {
            trans.Start(ResourceCache.GetString(2099180174));
            var markerPoint = Autodesk.Revit.DB.Point.Create(point);
            // SetShape replaces the marker's geometry, so the previous point disappears while the
            // element id stays the same.
            GetOrCreateMarker().SetShape(new List<GeometryObject> { markerPoint });
            trans.Commit();
        }
    }

    public void SetEntryPoint(System.Drawing.Point screenPoint)
    {
        var pickedPoint = _pointPicker.PickPoint(_uiDocument, screenPoint);
        var projectedPoint = ProjectOnSketchPlane(pickedPoint);

        // A null projection deletes the marker but leaves the previous entry point and marker id
        // stored.
        if (projectedPoint == null)
        {
            RemoveMarker();
            return;
        }

        SetEntryPoint(projectedPoint);
    }

    public void RemoveMarker()
    {
        if (!IsMarkerValid())
        {
            return;
        }

        using (var trans = new Transaction(_document))
        {
            trans.Start(ResourceCache.GetString(2099180187));
            _document.Delete(_markerId);
            trans.Commit();
        }
    }

    public ElementId GetMarkerId()
    {
        return _markerId;
    }

    public XYZ GetEntryPoint()
    {
        return _entryPoint;
    }

    private XYZ ProjectOnSketchPlane(XYZ point)
    {
        var view = _uiDocument.ActiveGraphicalView;
        // Loads the active view's sketch plane into the consumer, then projects the picked point
        // along the view direction.
        _planeConsumer.ProcessPlane(view.SketchPlane.GetPlane());

        return _planeConsumer.ProjectPoint(point, view.ViewDirection);
    }

    private DirectShape GetOrCreateMarker()
    {
        return GetExistingMarker() ?? CreateMarker();
    }

    private DirectShape CreateMarker()
    {
        var shape = DirectShape.CreateElement(_document, new ElementId(BuiltInCategory.OST_GenericModel));
        _markerId = shape.Id;

        return shape;
    }

    private DirectShape GetExistingMarker()
    {
        if (!IsMarkerValid())
        {
            return null;
        }

        return _document.GetElement(_markerId) as DirectShape;
    }

    private bool IsMarkerValid()
    {
        // A stored id alone is not enough because the element may have been deleted since, so it
        // is looked up and checked for validity on every use.
        return _markerId != null && _document.GetElement(_markerId) != null && _document.GetElement(_markerId).IsValidObject;
    }
}
