/*
 * Keeps the points of a path being sketched and the model elements that show it. These are a
 * committed segment between each pair of consecutive points, plus temporary preview elements
 * toward the cursor that each DrawPreview deletes and rebuilds. Initialize must run first, since
 * it creates the lists and takes the document. Creating or deleting elements needs the caller to
 * have a transaction open, as ElementSelectionFilter does around DrawPreview.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelveRa.Data;
using System.Collections.Generic;
using System.Linq;

sealed partial class SketchPathDrawer : DrawerOptionsStore
{
    #region Fields

    private IList<XYZ> _points;

    private IList<ElementId> _segmentIds;

    private IList<ElementId> _previewIds;

    private Document _doc;

    private double _minLength;

    private DrawerOptions _options;

    #endregion Fields

    #region Constructors

    public SketchPathDrawer()
    {
    }

    #endregion Constructors

    #region Public Methods

    public void Initialize(UIApplication uiApplication, DrawerOptions options = null)
    {
        _options = options;
        _points = new List<XYZ>();
        _segmentIds = new List<ElementId>();
        _previewIds = new List<ElementId>();
        _doc = uiApplication.ActiveUIDocument.Document;
        // Kept 1% above the application's short-curve tolerance, the shortest curve length Revit
        // accepts.
        _minLength = uiApplication.Application.ShortCurveTolerance * 1.01;
    }

    public void DrawPreview(XYZ point)
    {
        DeletePreview();
        _previewIds = CreatePreview(point);
    }

    /// <summary>
    /// The first point only starts the path, and each later point adds a segment from the current
    /// last point, so n points give n - 1 segments.
    /// </summary>
    public void AddPoint(XYZ point)
    {
        if (_points.Count.Equals(0))
        {
            _points.Add(point);
        }
        else
        {
            AddSegment(point);
        }
    }

    /// <summary>
    /// Deletes the preview and committed segment elements but leaves _points as they are.
    /// </summary>
    public void Clear()
    {
        DeletePreview();
        DeleteSegments();
    }

    public IList<XYZ> GetPoints()
    {
        return _points;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// In single-line mode the end-point marker id is kept alongside the segment id, so that element
    /// is tracked for later deletion.
    /// </summary>
    private IList<ElementId> CreatePreview(XYZ point)
    {
        IList<ElementId> ids = new List<ElementId>();
        // When end points are drawn, one element holding a Point for every stored point is added
        // first, before any segment.
        if (_options?.DrawEndPoints ?? false)
        {
            ids.Add(_doc.ProduceElement(_points.Select(p => (GeometryObject)Point.Create(p)).ToList(), string.Empty, BuiltInCategory.OST_GenericModel).Id);
        }

        if (_options?.IsSignleLineMode ?? false)
        {
            if (_points.Count == 0)
            {
                return ids;
            }
            foreach (ElementId id in CreateLastSegment(point))
            {
                ids.Add(id);
            }
        }
        else
        {
            // Outside single-line mode the preview closes the shape. With points A, B, C and
            // cursor P it draws A–P and C–P; with only A it draws A–P; with none it draws no
            // segment.
            int count = _points.Count;
            if (count == 0)
            {
                return ids;
            }
            if (count != 1)
            {
                foreach (ElementId id in CreateClosingSegments(point))
                {
                    ids.Add(id);
                }
            }
            else
            {
                foreach (ElementId id in CreateFirstSegment(point))
                {
                    ids.Add(id);
                }
            }
        }
        return ids;
    }

    private IList<ElementId> CreateClosingSegments(XYZ point)
    {
        ElementId first = CreateSegment(_points.First(), point);
        ElementId last = CreateSegment(_points.Last(), point);
        return new List<ElementId>() { first, last };
    }

    private IList<ElementId> CreateFirstSegment(XYZ point)
    {
        return new List<ElementId>() { CreateSegment(_points[0], point) };
    }

    private IList<ElementId> CreateLastSegment(XYZ point)
    {
        return new List<ElementId>() { CreateSegment(_points.Last(), point) };
    }

    private void DeletePreview()
    {
        // _previewIds is not cleared here, because DrawPreview replaces it right after and stale
        // ids are filtered on the next delete.
        DeleteElements(_previewIds);
    }

    private void AddSegment(XYZ point)
    {
        ElementId id = CreateSegment(_points.Last(), point);
        _segmentIds.Add(id);
        _points.Add(point);
    }

    private void DeleteSegments()
    {
        DeleteElements(_segmentIds);
        _segmentIds = new List<ElementId>();
    }

    private bool IsValidElement(ElementId id)
    {
        if (id.Equals(ElementId.InvalidElementId))
        {
            return false;
        }
        Element element = _doc.GetElement(id);
        return element != null && element.IsValidObject;
    }

    private void DeleteElements(IList<ElementId> ids)
    {
        // Ids that are invalid or no longer resolve to a live element are dropped, so Delete gets
        // only existing elements. An empty result deletes nothing.
        List<ElementId> validIds = ids.Where(IsValidElement).ToList();
        if (!CollectionUtils.HasItems(validIds))
        {
            return;
        }
        _doc.Delete(validIds);
    }

    #endregion Private Methods
}
