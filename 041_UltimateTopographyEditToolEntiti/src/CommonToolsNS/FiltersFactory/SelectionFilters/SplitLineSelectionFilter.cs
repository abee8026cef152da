/*
 * Tracks the cursor while a split line is drawn. Element queries highlight the triangle under the
 * cursor in a reusable direct shape and refresh the temporary point selection. Reference queries
 * move the free end of the split-line preview. CreateDirectShape must run before an element query
 * reaches the id check, and _wasSetShape records whether that shape currently holds a mesh.
 * Unmarked elements are accepted on every path, so the filter's work lies in these hover side
 * effects.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.IoC;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class SplitLineSelectionFilter : ISelectionFilter
{
    private readonly ElementId _topoId;
    private readonly Document _doc;
    /// <summary>
    /// Screen position of the last preview update. It starts at (0,0), so a first call with the
    /// cursor near the screen's top-left corner is skipped.
    /// </summary>
    private Point _lastPosition;
    private readonly IMarkStorage _markStorage;
    private readonly ISplitLinePreviewCreatorEndByButton _splitLinePreviewCreatorEndByButton;
    private readonly UIDocument _uiDoc;
    private DirectShape _directShape;
    private readonly ITopoElement _topoElement;
    private readonly ICoordinateTransformer _coordinateTransformer;
    private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
    private bool _wasSetShape;
    private readonly CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS.IZoomToFitManager _zoomToFitManager;

    public SplitLineSelectionFilter(ElementId topoId, UIDocument uiDoc)
    {
        _topoId = topoId;
        _doc = uiDoc.Document;
        _coordinateTransformer = IoCContainer.ResolveMain<ICoordinateTransformer>();
        _topoElement = IoCContainer.ResolveMain<ITopoManager>().GetTopoElement();
        _splitLinePreviewCreatorEndByButton = IoCContainer.ResolveMain<ISplitLinePreviewCreatorEndByButton>();
        _markStorage = IoCContainer.ResolveMain<IMarkStorage>();
        _uiDoc = uiDoc;
        _zoomToFitManager = IoCContainer.ResolveMain<CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS.IZoomToFitManager>();
        _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
    }

    public void CreateDirectShape()
    {
        // Creating the element changes the document, so this needs an open transaction. Until it
        // runs, _directShape is null.
        _directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
        _wasSetShape = false;
    }

    #region ISelectionFilter implementation

    /// <summary>
    /// Перегрузка метода AllowElement()
    /// </summary>
    public bool AllowElement(Element elem)
    {
        // проверяем, что если изменился источник, камера и тд., нужно прервать работу механизма
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
            return true;
        }

        // Apart from the zoom path, marked elements are the only ones refused, and the temporary
        // selection update below runs only for unmarked ones.
        if (_markStorage.IsMarked(elem)) return false;
        _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);
        if (_splitLinePreviewCreatorEndByButton.IsPreviewElement(elem)) return true;
        if (elem.Id.Equals(_directShape.Id))
        {
            // Hovering the highlight shape while it is empty returns without rebuilding it. Once
            // it holds a mesh, hovering it still refreshes the triangle.
            if (!_wasSetShape) return true;
        }
        UpdateTriangleElement();
        return true;
    }

    private void UpdateTriangleElement()
    {
        Mesh mesh = GetMeshForUnderElement();
        if (mesh != null)
        {
            _wasSetShape = true;
        }
        else
        {
            _wasSetShape = false;
        }
        
        // Null entries are filtered out. When no triangle lies under the cursor, the shape gets an
        // empty list and the old highlight disappears.
        _directShape.SetShape(new List<GeometryObject>
            { mesh }.Where(x => x != null).ToList());
        _doc.Regenerate();
    }

    private Mesh GetMeshForUnderElement()
    {
        XYZ point = _coordinateTransformer.FromScreenToRevit(_uiDoc, Cursor.Position);
        if (point == null) return null;
        // vec points from the viewer into the model. For a plan view with view direction (0,0,1),
        // vec is (0,0,-1), and the ray starts at (x,y,z+500), so it also meets surfaces lying in
        // front of the picked point.
        var vec = _uiDoc.ActiveGraphicalView.ViewDirection.Negate().Normalize();
        return _topoElement.GetTriangleMeshUnder(point - (vec * 500), vec);
    }

    /// <summary>
    /// Перегрузка метода AllowReference()
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        CreatePreview(position);
        return true;
    }

    /// <summary>
    ///     Проверка, что выбрана поверхность
    /// </summary>
    private bool IsSurfaceReference(Reference reference)
    {
        return reference.ElementReferenceType == ReferenceType.REFERENCE_TYPE_SURFACE;
    }

    /// <summary>
    ///     Проверка, что позиция мыши не изменилась
    /// </summary>
    private bool ComparePositions(Point point1, Point point2)
    {
        // Positions count as unchanged only when both axes differ by under 6 pixels. (100,100) and
        // (105,94) differ by 5 and 6, so they count as moved.
        if (Math.Abs(point1.X - point2.X) < 6)
            return Math.Abs(point1.Y - point2.Y) < 6;
        return false;
    }

    #endregion

    private void CreatePreview(XYZ position)
    {
        // Small cursor moves are skipped so the preview is not moved and the document not
        // regenerated on every slight jitter. The stored position changes only when the preview
        // moves.
        if (ComparePositions(_lastPosition, Cursor.Position)) return;
        _lastPosition = Cursor.Position;
        _splitLinePreviewCreatorEndByButton.SetFreePoint(position);
        _uiDoc.RefreshActiveView();
        _doc.Regenerate();
    }
}
