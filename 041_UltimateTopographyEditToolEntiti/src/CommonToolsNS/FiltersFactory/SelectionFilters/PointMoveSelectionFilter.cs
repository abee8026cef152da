/*
 * Drives a live preview while the user picks where moved points go. Only the preview direct shapes
 * known when the filter is built can be picked. On each reference query the hovered position is
 * projected onto the move plane, and the preview box is shifted from the first point to it. A
 * zoom-to-fit check runs first on every reference query, and when it fires it takes the place of
 * the preview update for that call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class PointMoveSelectionFilter : ISelectionFilter
{
    private readonly Document _doc;
    private readonly XYZ _firstPoint;
    private readonly IPointMovePlaneManager _pointMovePlaneManager;
    private readonly bool _isMovePreview;
    /// <summary>
    /// Read once in the constructor, so preview shapes created afterwards are not selectable
    /// through this filter.
    /// </summary>
    private readonly IList<ElementId> _dirShapeIds;
    private readonly UIDocument _uiDoc;
    private readonly IBoxPreviewCreator _boxPreviewCreator;
    private readonly CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS.IZoomToFitManager _zoomToFitManager;

    public PointMoveSelectionFilter(UIDocument uiDocument, XYZ firstPoint,
        IPointMovePlaneManager pointMovePlaneManager, bool isMovePreview, UIDocument uiDoc)
    {
        // The document comes from the first UI document, while the view direction and the refresh
        // use the second one passed in.
        _doc = uiDocument.Document;
        _firstPoint = firstPoint;
        _pointMovePlaneManager = pointMovePlaneManager;
        _isMovePreview = isMovePreview;
        _uiDoc = uiDoc;
        _boxPreviewCreator = IoCContainer.BoxPreviewCreator;
        _dirShapeIds = _boxPreviewCreator.GetDirShapeIds();
        _zoomToFitManager = IoCContainer.ResolveMain<CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS.IZoomToFitManager>();
    }

    #region ISelectionFilter implementation

    /// <summary>
    /// Перегрузка метода AllowElement()
    /// </summary>
    public bool AllowElement(Element elem)
    {
        // Any element whose id is not among the preview shape ids is refused.
        return _dirShapeIds.Contains(elem.Id);
    }

    /// <summary>
    /// Перегрузка метода AllowReference()
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        //проверяем, что если изменился источник, камера и тд., нужно прервать работу механизма
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            // When the view state has changed, the zoom runs instead of the preview move, and the
            // reference is still accepted.
            _zoomToFitManager.ZoomToFit();
            return true;
        }

        // The position is projected onto the move plane along the active view direction before the
        // preview moves.
        position = _pointMovePlaneManager.ProjectOnPlane(position, _uiDoc.ActiveView.ViewDirection);
        MovePreviewToPoint(position);
        return true;
    }

    /// <summary>
    /// Сдвиг превью к установленному курсору
    /// </summary>
    private void MovePreviewToPoint(XYZ finPoint)
    {
        // A null projection, or a filter built with preview movement off, leaves the preview where
        // it is.
        if (finPoint == null) return;
        if (!_isMovePreview) return;
        // Passes the start point and the projected point to the preview creator, then refreshes
        // the view and regenerates so the new placement is drawn.
        _boxPreviewCreator.MovePreview(_firstPoint, finPoint);
        _uiDoc.RefreshActiveView();
        _doc.Regenerate();
    }

    #endregion
}
