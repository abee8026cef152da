/*
 * Draws the border of a region while the user picks points, as DirectShape lines styled as surface
 * edge marks. Init must be called first, since it creates the lists and takes the active document.
 * AddPoint appends a point and, from the second point on, draws a lasting edge from the previous
 * last point. RebuildPreview deletes the previous preview lines and draws new ones from the given
 * point to the first and last points. Clear deletes both kinds of lines but keeps the point list,
 * which GetBorderPoints returns as the same list object, not a copy.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;

internal class SpecifySurfaceRegionPreviewCreator : ISpecifySurfaceRegionPreviewCreator
{
    private readonly IProjectTolerance _projectTolerance;
    private IList<XYZ> _points;
    /// <summary>
    /// Holds one id per added edge. It can hold InvalidElementId when an edge was too short to
    /// draw; DeleteIds filters those out.
    /// </summary>
    private IList<ElementId> _solidIds;
    private IList<ElementId> _previewIds;
    private Document _doc;

    public SpecifySurfaceRegionPreviewCreator(IProjectTolerance projectTolerance)
    {
        _projectTolerance = projectTolerance;
    }

    public void Init(UIApplication uiapp)
    {
        _points = new List<XYZ>();
        _solidIds = new List<ElementId>();
        _previewIds = new List<ElementId>();
        _doc = uiapp.ActiveUIDocument.Document;
    }

    public void RebuildPreview(XYZ point)
    {
        DeletePreviousPreview();
        _previewIds = CreatePreview(point);
    }

    /// <summary>
    /// With no points nothing is drawn. With one point a single line runs to the cursor. With three
    /// points two lines run from the first and last points to the cursor, closing the outline.
    /// </summary>
    private IList<ElementId> CreatePreview(XYZ point)
    {
        var count = _points.Count;
        switch (count)
        {
            case 0:
                return new List<ElementId>();
            case 1:
                return DrawSingleLine(point);
            default:
                return DrawTwoLines(point);
        }
    }

    private IList<ElementId> DrawTwoLines(XYZ point)
    {
        var firstLineId = DrawLine(_points[0], point);
        var secondLineId = DrawLine(_points.Last(), point);
        return new List<ElementId>() { firstLineId, secondLineId };
    }

    private IList<ElementId> DrawSingleLine(XYZ point)
    {
        return new List<ElementId>() { DrawLine(_points[0], point) };
    }

    private ElementId DrawLine(XYZ firstPoint, XYZ secondPoint)
    {
        // Points closer than MinLineLength give InvalidElementId instead of calling
        // Line.CreateBound, which rejects lines that are too short.
        var line = firstPoint.DistanceTo(secondPoint) < _projectTolerance.MinLineLength ? null : Line.CreateBound(firstPoint, secondPoint);
        if (line == null) 
            return ElementId.InvalidElementId;
        IoCContainer.InterfaceManager.SetLineStyle(line, InnerLineStyle.SurfaceEdgeMark);
        var id = IoCContainer.DirectShapeCreator.Create(new List<GeometryObject> { line });

        // Every created shape is also registered in the edge-mark storage.
        IoCContainer.SurfaceFromEdgeMarkStorage.Set(_doc.GetElement(id));

        return id;
    }

    private void DeletePreviousPreview()
    {
        DeleteIds(_previewIds);
    }

    public void AddPoint(XYZ point)
    {
        // The first point only starts the border, so no edge is drawn for it.
        if(_points.Count == 0)
        {
            _points.Add(point);
            return;
        }

        AddPointAndDrawLine(point);
    }

    private void AddPointAndDrawLine(XYZ point)
    {
        var solidId = DrawLine(_points.Last(), point);
        _solidIds.Add(solidId);
        _points.Add(point);
    }

    public void Clear()
    {
        DeletePreviousPreview();
        // The solid lines are deleted after the preview; _points is left as it is until Init runs
        // again.
        DeleteSolidLines();
    }
    public IList<XYZ> GetBorderPoints()
    {
        return _points;
    }
    private void DeleteSolidLines()
    {
        DeleteIds(_solidIds);
        // _previewIds is not reset here, but already deleted ids are skipped later by IsValidId.
        _solidIds = new List<ElementId>();
    }

    private bool IsValidId(ElementId id)
    {
        // Skips invalid ids, ids with no element, and elements that are no longer valid objects.
        if (!id.Equals(ElementId.InvalidElementId))
        {
            var element = _doc.GetElement(id);
            if (element != null)
                return element.IsValidObject;
        }

        return false;
    }

    private void DeleteIds(IList<ElementId> ids)
    {
        var idsToDelete = ids.Where(IsValidId).ToList();
        // Returning here keeps Document.Delete from being called with an empty list.
        if (!idsToDelete.Any())
            return;

        _doc.Delete(idsToDelete);
    }
}
