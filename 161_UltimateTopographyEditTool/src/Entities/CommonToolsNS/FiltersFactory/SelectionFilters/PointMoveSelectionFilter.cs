/*
 * A Revit selection filter used while points are being moved. It admits only the preview direct
 * shapes listed by the box preview creator. For each hovered reference, it projects the cursor
 * position onto the move plane and drags the preview from the fixed first point to that
 * projection. A pending zoom-to-fit takes priority over moving the preview.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
  internal class PointMoveSelectionFilter : ISelectionFilter
  {
    private readonly Document                  _doc;     
    private readonly XYZ                       _firstPoint;
    private readonly IPointMovePlaneManager    _pointMovePlaneManager;
    private readonly bool                      _isMovePreview;
    private readonly IList<ElementId>          _dirShapeIds;
    private readonly UIDocument                _uiDoc;
    private readonly IBoxPreviewCreator        _boxPreviewCreator;
    private readonly IZoomToFitManager         _zoomToFitManager;

    /// <summary>
    /// Two UIDocument arguments are taken: the first only supplies _doc, and the second is used for
    /// the active view direction and the view refresh.
    /// </summary>
    public PointMoveSelectionFilter(UIDocument                   uiDocument, 
                                    XYZ                          firstPoint,
                                    IPointMovePlaneManager       pointMovePlaneManager,
                                    bool                         isMovePreview, 
                                    UIDocument                   uiDoc)
    {
      _doc = uiDocument.Document;

      _firstPoint            = firstPoint;
      _pointMovePlaneManager = pointMovePlaneManager;
      _boxPreviewCreator     = IoCContainer.BoxPreviewCreator;
      _zoomToFitManager      = IoCContainer.ResolveMain<IZoomToFitManager>();
      _isMovePreview         = isMovePreview;

      // AllowElement checks membership in this id list, so only these preview shapes can be
      // picked.
      _dirShapeIds = _boxPreviewCreator.GetDirShapeIds();
      _uiDoc = uiDoc;
    }

    public bool AllowElement(Element elem) => _dirShapeIds.Contains(elem.Id);

    public bool AllowReference(Reference reference, XYZ position)
    {
      // When a zoom-to-fit is pending, it runs instead of the preview update and the reference is
      // accepted without any projection.
      if (_zoomToFitManager.NeedToBeLaunch())
      {
        _zoomToFitManager.ZoomToFit();
        return true;
      }
      
      // The position is projected along the active view direction so that the preview target lies
      // on the plane kept by _pointMovePlaneManager; the reference is accepted whatever the
      // result.
      position = _pointMovePlaneManager.ProjectOnPlane(position, _uiDoc.ActiveView.ViewDirection);

      MovePreviewToPoint(position);
      
      return true;
    }


    /// <summary>
    /// A null projection, or a filter built without preview mode, leaves the preview untouched.
    /// Otherwise the preview is moved, the document is regenerated to apply the change, and the
    /// active view is refreshed so the change shows during selection.
    /// </summary>
    private void MovePreviewToPoint(XYZ finPoint)
    {
      if(finPoint is null) return;
      if(!_isMovePreview)  return;
      _boxPreviewCreator.MovePreview(_firstPoint, finPoint);
      _doc  .Regenerate();
      _uiDoc.RefreshActiveView();
    }
  }
}
