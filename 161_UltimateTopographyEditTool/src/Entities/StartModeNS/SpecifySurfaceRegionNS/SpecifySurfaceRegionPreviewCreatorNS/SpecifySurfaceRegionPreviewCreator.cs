/*
 * Draws a live preview of a polygon border while its points are picked. AddPoint keeps the picked
 * points and draws a fixed edge from the previous point. RebuildPreview swaps out the temporary
 * lines that join the cursor to the first and last points. Each line is a direct shape registered
 * in the surface-from-edge mark storage. Init must be called before any other member, and Clear
 * deletes the drawn lines but keeps the picked points.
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
  private IList<XYZ> _points = null!;
  /// <summary>
  /// Ids of the fixed edges between picked points, which can include InvalidElementId for edges too
  /// short to draw.
  /// </summary>
  private IList<ElementId> _solidIds = null!;
  /// <summary>
  /// Ids of the temporary cursor lines that RebuildPreview replaces on each call.
  /// </summary>
  private IList<ElementId> _previewIds = null!;
  private Document _doc = null!;

  public SpecifySurfaceRegionPreviewCreator(IProjectTolerance projectTolerance)
  {
    _projectTolerance = projectTolerance;
  }

  public void Init(UIApplication uiapp)
  {
    _points = new List<XYZ>();
    _previewIds = new List<ElementId>();
    _doc = uiapp.ActiveUIDocument.Document;
    _solidIds = new List<ElementId>();
  }

  public void RebuildPreview(XYZ point)
  {
    DeletePreviousPreview();
    _previewIds = CreatePreview(point);
  }

  private IList<ElementId> CreatePreview(XYZ point)
  {
    // With points A, B and C, the preview draws A to the cursor and C to the cursor, so the
    // polygon shows as closed.
    int count = _points.Count;
    if (count == 0)
    {
      return new List<ElementId>();
    }

    if (count == 1)
    {
      return DrawSingleLine(point);
    }

    return DrawTwoLines(point);
  }

  private IList<ElementId> DrawTwoLines(XYZ point)
  {
    ElementId first = DrawLine(_points[0], point);
    ElementId second = DrawLine(_points.Last(), point);
    return new List<ElementId> { first, second };
  }

  private IList<ElementId> DrawSingleLine(XYZ point)
  {
    return new List<ElementId> { DrawLine(_points[0], point) };
  }

  private ElementId DrawLine(XYZ firstPoint, XYZ secondPoint)
  {
    // Line.CreateBound throws on a curve that is too short, so segments below the project minimum
    // length are not drawn and InvalidElementId is returned.
    Line? line = firstPoint.DistanceTo(secondPoint) >= _projectTolerance.MinLineLength
      ? Line.CreateBound(firstPoint, secondPoint)
      : null;

    if (line is null)
    {
      return ElementId.InvalidElementId;
    }

    IoCContainer.InterfaceManager.SetLineStyle(line, InnerLineStyle.DashedInsideSolidThinOutside);
    ElementId id = IoCContainer.DirectShapeCreator.Create(new List<GeometryObject> { line });
    IoCContainer.SurfaceFromEdgeMarkStorage.Set(_doc.GetElement(id));
    return id;
  }

  private void DeletePreviousPreview()
  {
    DeleteIds(_previewIds);
  }

  public void AddPoint(XYZ point)
  {
    // The first point has no earlier point to join, so nothing is drawn for it.
    if (_points.Count == 0)
    {
      _points.Add(point);
      return;
    }

    AddPointAndDrawLine(point);
  }

  private void AddPointAndDrawLine(XYZ point)
  {
    ElementId id = DrawLine(_points.Last(), point);
    _points.Add(point);
    // The id is stored even when it is invalid; DeleteIds filters those out later.
    _solidIds.Add(id);
  }

  public void Clear()
  {
    DeletePreviousPreview();
    DeleteSolidLines();
  }

  public IList<XYZ> GetBorderPoints()
  {
    // Returns the live list, so the caller sees any points added afterwards.
    return _points;
  }

  private void DeleteSolidLines()
  {
    DeleteIds(_solidIds);
    _solidIds = new List<ElementId>();
  }

  private bool IsValidId(ElementId id)
  {
    // Skips invalid ids and elements already removed, so repeated deletes do not fail.
    return !id.Equals(ElementId.InvalidElementId) && _doc.GetElement(id)?.IsValidObject == true;
  }

  private void DeleteIds(IList<ElementId> ids)
  {
    List<ElementId> validIds = ids
      .Where(IsValidId)
      .ToList();

    // Skips the Delete call when there is nothing left to remove.
    if (!validIds.Any())
    {
      return;
    }

    _doc.Delete(validIds);
  }
}
