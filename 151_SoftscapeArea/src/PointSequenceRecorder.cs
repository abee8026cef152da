/*
 * Records the points of a shape being picked and draws them as temporary elements. AddPoint places
 * a marker and, from the second point on, a line from the previous point. RefreshPreview redraws
 * rubber-band lines from the stored points to the cursor. Initialize must run before any other
 * call. Calls that create or delete elements need an open transaction, and AddPoints is the only
 * method that opens one itself. Finish deletes the preview and placed elements but leaves the
 * points for GetPoints.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class PointSequenceRecorder : IPointSink
{
    private IList<XYZ> _points;

    private IList<ElementId> _placedIds;

    private IList<ElementId> _previewIds;

    private Document _doc;

    private double _minLength;

    public PointSequenceRecorder()
    { }

    public void Initialize(UIApplication uiApp)
    {
        _points = new List<XYZ>();
        _placedIds = new List<ElementId>();
        _previewIds = new List<ElementId>();
        _doc = uiApp.ActiveUIDocument.Document;
        _minLength = uiApp.Application.ShortCurveTolerance * 1.01;
    }

    public void RefreshPreview(XYZ point)
    {
        // The old preview is deleted before the new one is drawn, so only one preview set exists
        // at a time.
        DeletePreview();
        _previewIds = CreatePreview(point);
    }

    private IList<ElementId> CreatePreview(XYZ point)
    {
        var count = _points.Count;
        if (count == 0)
        {
            return new List<ElementId>();
        }

        // With two or more points the preview closes the shape using lines from both the first and
        // last point to the cursor; with one point it draws a single line.
        if (count != 1)
        {
            return CreateClosingPreview(point);
        }

        return CreateSinglePreview(point);
    }

    private IList<ElementId> CreateClosingPreview(XYZ point)
    {
        var firstId = CreateLine(_points[0], point);
        var lastId = CreateLine(_points.Last(), point);
        return new List<ElementId> { firstId, lastId };
    }

    private IList<ElementId> CreateSinglePreview(XYZ point)
    {
        return new List<ElementId> { CreateLine(_points[0], point) };
    }

    private void DeletePreview()
    {
        DeleteElements(_previewIds);
    }

    public void AddPoint(XYZ point)
    {
        var markerId = CreateMarker(point);
        // Only a valid marker is tracked for deletion, but the point is stored either way.
        if (IsValidElement(markerId))
        {
            _placedIds.Add(markerId);
        }

        // The first point has no predecessor, so no line is drawn for it.
        if (_points.Count == 0)
        {
            _points.Add(point);
            return;
        }

        AppendSegment(point);
    }

    public void AddPoints(IList<XYZ> points)
    {
        if (points == null || !points.Any()) return;
        var transaction = new Transaction(_doc);
        try
        {
            transaction.Start(ResourceStrings.ahr(-1037880241));
            foreach (var point in points)
            {
                AddPoint(point);
            }
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private void AppendSegment(XYZ point)
    {
        var lineId = CreateLine(_points.Last(), point);
        _placedIds.Add(lineId);
        _points.Add(point);
    }

    public void Finish()
    {
        DeletePreview();
        DeletePlaced();
    }

    public IList<XYZ> GetPoints()
    {
        // Returns the live list, so later AddPoint calls change what a caller holds.
        return _points;
    }

    private void DeletePlaced()
    {
        DeleteElements(_placedIds);
        // A fresh list replaces the deleted ids. _previewIds is not cleared, but ids already
        // deleted are filtered out by IsValidElement on the next delete.
        _placedIds = new List<ElementId>();
    }

    private bool IsValidElement(ElementId id)
    {
        if (!id.Equals(ElementId.InvalidElementId))
        {
            var element = _doc.GetElement(id);
            return element != null && element.IsValidObject;
        }

        return false;
    }

    private void DeleteElements(IList<ElementId> ids)
    {
        // Invalid or already deleted ids are skipped, and Delete is not called at all when none
        // remain.
        var validIds = ids.Where(IsValidElement).ToList();
        if (!validIds.Any()) return;
        _doc.Delete(validIds);
    }
}
