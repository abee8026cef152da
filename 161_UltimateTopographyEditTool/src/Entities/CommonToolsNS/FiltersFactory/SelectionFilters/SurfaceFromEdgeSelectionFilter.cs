/*
 * A selection filter for picking an element when building a surface from an edge. It considers
 * only the element with the given id, and only in views the factory accepts. Elements marked as
 * env creases are rejected, as is anything the detail-curve check flags. The selection mode read
 * from the view model then decides through a type filter and two extensible-storage filters, and a
 * pending zoom-to-fit bypasses every check.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
  internal class SurfaceFromEdgeSelectionFilter : ISelectionFilter
  {
    private readonly ElementId               _elemId;
    /// <summary>
    /// This filter is inverted (last argument true), so it passes elements that are none of the
    /// listed types.
    /// </summary>
    private          ElementMulticlassFilter _filter = new ElementMulticlassFilter(new List<Type>
    {
      typeof(Dimension),
      typeof(IndependentTag),
      typeof(TextElement),
      typeof(Opening)
    }, true);

    /// <summary>
    /// Each extensible storage filter passes elements that carry an entity of the schema with that
    /// Guid: one for surface-from-edge selection shapes, the other for topography point marks.
    /// </summary>
    private ElementFilter _selectionDirectShapeFilter = new ExtensibleStorageFilter(IoCContainer.SurfaceFromEdgeMarkStorage.Guid);
    private ElementFilter _topoPointsFilter           = new ExtensibleStorageFilter(IoCContainer.MarkStorage                .Guid);

    private readonly UIDocument                 _uiDoc;
    private readonly FiltersFactory             _filtersFactory;
    private readonly IEnvCreaseMarkStorage      _envCreaseMarkStorage;
    private readonly IZoomToFitManager          _zoomToFitManager;

    public SurfaceFromEdgeSelectionFilter(ElementId elemId, UIDocument uiDocument, FiltersFactory filtersFactory)
    {
      _envCreaseMarkStorage = IoCContainer.ResolveMain<IEnvCreaseMarkStorage>();
      _filtersFactory = filtersFactory;
      _elemId         = elemId;
      _zoomToFitManager    = IoCContainer.ResolveMain<IZoomToFitManager>();
      _uiDoc               = uiDocument;
    }

    public bool AllowElement(Element elem)
    {
      if (_zoomToFitManager.NeedToBeLaunch())
      {
        _zoomToFitManager.ZoomToFit();
        return true;
      }
      
      if (!IsActiveViewAllowed()) 
        return false;

      if (!elem.Id.Equals(_elemId)) 
        return false;

      if (IsEnvCrease(elem))
        return false;
      
      if (IsDetailCurve(elem))
        return false;
      
      var option = IoCContainer.ViewModelManager.SurfaceFromEdgeGetOption();

      // In Contour mode, an element passes only if it is not one of the excluded types and is not
      // a surface-from-edge selection shape.
      if (option is SurfaceFromEdgeSelectionMode.Contour)
      {
        if (!_filter.PassesFilter(elem) || _selectionDirectShapeFilter.PassesFilter(elem))
          return false;

        return true;
      }

      // In Grid mode, non-excluded elements that are not selection shapes pass only if they carry
      // a topography point mark. Excluded types and selection shapes pass.
      if (option == SurfaceFromEdgeSelectionMode.Grid)
      {
        if (_filter.PassesFilter(elem) && !_selectionDirectShapeFilter.PassesFilter(elem))
          return _topoPointsFilter.PassesFilter(elem);
        
        return true;
      }
        
      // Any other selection mode value throws.
      throw new ArgumentOutOfRangeException();
    }
    
    private bool IsEnvCrease(Element elem) => _envCreaseMarkStorage.IsMarked(elem);
    
    private bool IsActiveViewAllowed() => _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);

    /// <summary>
    /// References are always accepted; all filtering is done in AllowElement.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position) => true;

    /// <summary>
    /// Returns true for any element that is not a CurveElement and for detail curves. As a result,
    /// AllowElement goes on only for curve elements of other curve types.
    /// </summary>
    public bool IsDetailCurve(Element elem)
    {
      if (elem is not CurveElement curveElement)     return true;
      
      if (!curveElement.CurveElementType.Equals(CurveElementType.DetailCurve))
        return false;
      
      return true;
    }
  }
}
