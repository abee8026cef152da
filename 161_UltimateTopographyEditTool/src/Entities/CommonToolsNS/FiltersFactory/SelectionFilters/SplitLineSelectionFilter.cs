/*
 * A Revit selection filter for drawing a split line on a topography. A hovered element passes only
 * if the mark storage reports it as marked. Preview elements and marked elements other than the
 * filter's own direct shape pass at once, while the direct shape first receives the triangle mesh
 * of the topography under the cursor. AllowReference hands the hover position to the split-line
 * preview creator as its free point, throttled to cursor moves of at least 5 pixels.
 * CreateDirectShape must be called before selection starts, and a pending zoom-to-fit overrides
 * every element check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewCreatorEndByButtonNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.IoC;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
  internal class SplitLineSelectionFilter : ISelectionFilter
  {
    private readonly ElementId                          _topoId;
    private readonly Document                           _doc;             
    
    /// <summary>
    /// This starts as the screen origin (0,0), so the first preview update happens unless the
    /// cursor is within 5 pixels of that corner on both axes.
    /// </summary>
    private Point                                       _lastPosition;
    private readonly IMarkStorage                       _markStorage;
    private readonly ISplitLinePreviewCreatorEndByButton _splitLinePreviewCreatorEndByButton;
    private readonly UIDocument                         _uiDoc;
    private          DirectShape                        _directShape;
    private readonly Common.DTO.TopoElementNS.ITopoElement   _topoElement;
    private readonly ICoordinateTransformer             _coordinateTransformer;
    private readonly ITemporaryPointsSelectionManager   _temporaryPointsSelectionManager;
    /// <summary>
    /// Set to true once the direct shape has received a non-null mesh; from then on, AllowElement
    /// rejects the direct shape until CreateDirectShape clears the flag.
    /// </summary>
    private          bool                               _wasSetShape;
    private readonly IZoomToFitManager                  _zoomToFitManager;

    public SplitLineSelectionFilter(ElementId topoId, UIDocument uiDoc)
    {
      _topoId                             = topoId;
      _doc                                = uiDoc.Document;
      _coordinateTransformer              = IoCContainer.ResolveMain<ICoordinateTransformer>();
      _temporaryPointsSelectionManager    = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
      _zoomToFitManager                   = IoCContainer.ResolveMain<IZoomToFitManager>();
      _topoElement                        = IoCContainer.ResolveMain<ITopoManager>().GetTopoElement();
      _markStorage                        = IoCContainer.ResolveMain<IMarkStorage>();
      _uiDoc                              = uiDoc;
      _splitLinePreviewCreatorEndByButton = IoCContainer.ResolveMain<ISplitLinePreviewCreatorEndByButton>();
    }

    /// <summary>
    /// Must run before any element reaches AllowElement, since the checks there read the direct
    /// shape's id. Clearing the flag lets the next pass build the triangle mesh.
    /// </summary>
    public void CreateDirectShape()
    {
      _directShape = DirectShape.CreateElement(_doc, 
                                               new ElementId(BuiltInCategory.OST_GenericModel));         

      _wasSetShape = false;
    }

    public bool AllowElement(Element elem)
    {
      if (_zoomToFitManager.NeedToBeLaunch())
      {
        _zoomToFitManager.ZoomToFit();
        return true;
      }
      
      if(!_markStorage.IsMarked(elem)) return false;

      // Temporary point shapes around the cursor's screen position are refreshed for every marked
      // element hovered, before the accept decision is made.
      _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);

      if(_splitLinePreviewCreatorEndByButton.IsPreviewElement(elem)) return true;
      
      // Any marked element other than the direct shape passes. _directShape must be non-null here,
      // which a prior CreateDirectShape call ensures.
      if (!elem.Id.Equals(_directShape.Id))                          return true;
      
      // After the mesh has been set once, the direct shape itself can no longer be selected.
      if(_wasSetShape)                                               return false;
      
      UpdateTriangleElement();
      

      return true;
    }

    private void UpdateTriangleElement()
    {
      var mesh = GetMeshForUnderElement();
      // A null mesh leaves the flag false, so the next hover over the direct shape tries again.
      // Because nulls are filtered out below, SetShape then receives an empty list.
      _wasSetShape = mesh != null;
      var titles = new List<GeometryObject>();

      titles.Add(mesh);

      _directShape.SetShape(titles.Where(x => x != null).ToList());
      _doc.Regenerate();
    }

    private Mesh GetMeshForUnderElement()
    {
      var point = _coordinateTransformer.FromScreenToRevit(_uiDoc, Cursor.Position);
      if (point is null) return null;
      // The normal points from the viewer into the model. The cursor's model point is moved 10
      // internal units back toward the viewer before being passed with that normal to the topo
      // element.
      var normal = _uiDoc.ActiveGraphicalView.ViewDirection.Negate().Normalize();
      return _topoElement.GetTriangleMeshUnder(point - normal * 10, normal);
    }


    public bool AllowReference(Reference reference, XYZ position)
    {
      CreatePreview(position);
      
      return true;
    }

    private bool IsSurfaceReference(Reference reference) => reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE;

    /// <summary>
    /// Returns true when the cursor has moved at least 5 pixels on either axis. For example,
    /// (100,100) to (104,103) gives false, while (100,100) to (105,100) gives true.
    /// </summary>
    private bool ComparePositions(Point point1, Point point2)
    {
      if (Math.Abs(point1.X - point2.X) >= 5) 
        return true;

      if (Math.Abs(point1.Y - point2.Y) >= 5) 
        return true;

      return false;
    }

    private void CreatePreview(XYZ position)
    {
      // Small moves do not reset _lastPosition, so a slow drift still triggers an update once it
      // totals 5 pixels from the last accepted position.
      if(!ComparePositions(_lastPosition, Cursor.Position)) return;
      
      _lastPosition = Cursor.Position;

      _splitLinePreviewCreatorEndByButton.SetFreePoint(position);

      _doc  .Regenerate();
      _uiDoc.RefreshActiveView();
    }
  }
}
