/*
 * Decides which elements may be picked when building a surface from edges. It refuses every
 * element in unsuitable views, the source element itself, environment-crease-marked elements and
 * detail curves, then applies the mode read from the view model. In Simple mode, non-annotation
 * elements with the surface-from-edge mark pass, and so do elements with the mark storage entity.
 * In Full mode, any non-annotation element or any marked element passes. References are not
 * restricted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.IoC;
using TextElement = Autodesk.Revit.DB.TextElement;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class SurfaceFromEdgeSelectionFilter : ISelectionFilter
{
    private readonly ElementId _elemId;
    /// <summary>
    /// This is an inverted multiclass filter: it passes elements that are not dimensions, tags,
    /// text or openings.
    /// </summary>
    private ElementMulticlassFilter _filter = new(new List<Type>
    {
        typeof(Dimension),
        typeof(IndependentTag),
        typeof(TextElement),
        typeof(Opening)
    }, true);
    /// <summary>
    /// Passes elements that hold extensible-storage data under the given schema Guid. Both Guids
    /// are read from the container when the filter is constructed.
    /// </summary>
    private ElementFilter _selectionDirectShapeFilter = new ExtensibleStorageFilter(IoCContainer.SurfaceFromEdgeMarkStorage.Guid);
    private ElementFilter _topoPointsFilter = new ExtensibleStorageFilter(IoCContainer.MarkStorage.Guid);
    private readonly UIDocument _uiDoc;
    private readonly FiltersFactory _filtersFactory;
    private readonly StoragesNS.EnvCreaseMarkStorageNS.IEnvCreaseMarkStorage _envCreaseMarkStorage;
    private readonly CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS.IZoomToFitManager _zoomToFitManager;

    public SurfaceFromEdgeSelectionFilter(ElementId elemId, UIDocument uiDocument,
        FiltersFactory filtersFactory)
    {
        _elemId = elemId;
        _uiDoc = uiDocument;
        _filtersFactory = filtersFactory;
        _envCreaseMarkStorage = IoCContainer.ResolveMain<StoragesNS.EnvCreaseMarkStorageNS.IEnvCreaseMarkStorage>();
        _zoomToFitManager = IoCContainer.ResolveMain<CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS.IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        // проверяем, что если изменился источник, камера и тд., нужно прервать работу механизма
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            // On a view change the zoom runs, and the element is accepted without any of the
            // checks below.
            _zoomToFitManager.ZoomToFit();
            return true;
        }
        
        if (!IsActiveViewAllowed()) return false;
        if (elem.Id.Equals(_elemId)) return false;
        if (IsEnvCrease(elem)) return false;
        if (IsDetailCurve(elem)) return false;
        SurfaceFromEdgeSelectionMode surfaceFromEdgeSelectionMode = IoCContainer.ViewModelManager.SurfaceFromEdgeGetOption();
        switch (surfaceFromEdgeSelectionMode)
        {
            case SurfaceFromEdgeSelectionMode.Simple:
                // && binds before ||, so an element with the mark storage entity passes even when
                // it is an annotation type or lacks the surface-from-edge mark.
                return _filter.PassesFilter(elem) && _selectionDirectShapeFilter.PassesFilter(elem)
                       || _topoPointsFilter.PassesFilter(elem);
            case SurfaceFromEdgeSelectionMode.Full:
                // Any element outside the four excluded types passes here, so the mark filters
                // only add annotation elements that carry a mark.
                return _filter.PassesFilter(elem)
                       || _selectionDirectShapeFilter.PassesFilter(elem)
                       || _topoPointsFilter.PassesFilter(elem);
            default: throw new ArgumentOutOfRangeException();
        }

    }

    private bool IsEnvCrease(Element elem)
    {
        return _envCreaseMarkStorage.IsMarked(elem);
    }

    private bool IsActiveViewAllowed()
    {
        return _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }

    public bool IsDetailCurve(Element elem)
    {
        if (elem is CurveElement curveElement)
        {
            // Only detail curves are refused. Model lines and other curve elements go on to the
            // mode check.
            return curveElement.CurveElementType.Equals(CurveElementType.DetailCurve);
        }

        return false;
    }
}
