/*
 * Decides which elements a Revit pick may select, according to an edge or point selection mode.
 * AllowElement first consults the point-selector handler. It then rejects everything when the
 * active graphical view fails the view check. It also rejects the excluded id, elements the data
 * writer reports on, curve elements of any other curve type, and elements of the excluded
 * category. Elements that survive are judged by three injected filters, combined according to the
 * mode read from the service container. AllowReference accepts every reference, so selection is
 * narrowed only at element level.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class EdgePointSelectionFilter : ISelectionFilter
{
    /// <summary>
    /// Elements of this category are rejected in IsExcludedCategory, before any mode-specific
    /// filtering.
    /// </summary>
    private const BuiltInCategory ExcludedCategory = (BuiltInCategory)(-2000055);
    /// <summary>
    /// Curve elements must have exactly this curve type to stay selectable; elements that are not
    /// curves are not affected.
    /// </summary>
    private const CurveElementType AllowedCurveType = (CurveElementType)1;

    private readonly ElementId _excludedId;
    private readonly UIDocument _uiDocument;
    private readonly TopographySelectionFilters _selectionFilters;
    private readonly IElementDataWriter _dataWriter;
    private readonly IPointSelectorEventHandler _pointSelectorHandler;
    private ElementMulticlassFilter _classFilter;
    private ElementFilter _excludedFilter;
    private ElementFilter _pointFilter;

    public EdgePointSelectionFilter(ElementId excludedId,
                                    UIDocument uiDocument,
                                    TopographySelectionFilters selectionFilters,
                                    IElementDataWriter dataWriter,
                                    IPointSelectorEventHandler pointSelectorHandler,
                                    ElementMulticlassFilter classFilter,
                                    ElementFilter excludedFilter,
                                    ElementFilter pointFilter)
    {
        _excludedId = excludedId;
        _uiDocument = uiDocument;
        _selectionFilters = selectionFilters;
        _dataWriter = dataWriter;
        _pointSelectorHandler = pointSelectorHandler;
        _classFilter = classFilter;
        _excludedFilter = excludedFilter;
        _pointFilter = pointFilter;
    }

    public bool AllowElement(Element element)
    {
        if (_pointSelectorHandler.__n136223e1b07edb5ebc7b4150())
            _pointSelectorHandler.__n136223e1b07edb5ebc7b4150();

        // The view check runs before any per-element test, so in an unsupported view nothing can
        // be picked.
        if (!IsViewSupported())
            return false;
        if (element.Id.Equals(_excludedId))
            return false;
        if (HasStoredData(element))
            return false;
        if (IsNonDefaultCurveType(element))
            return false;
        if (IsExcludedCategory(element))
            return false;

        // In Edge mode an element must pass the class filter and fail both the excluded and point
        // filters. In Point mode anything passing the point filter is accepted even if the class
        // filter rejects it. For example, an element failing the class filter but passing the
        // point filter is accepted only in Point mode. Any other mode value throws
        // ArgumentOutOfRangeException out of the selection callback.
        switch (ServiceContainer.mkz().__na2d63b274cd556c6283217e8())
        {
            case UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode.Edge:
                return _classFilter.PassesFilter(element)
                       && !_excludedFilter.PassesFilter(element)
                       && !_pointFilter.PassesFilter(element);
            case UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode.Point:
                return (_classFilter.PassesFilter(element) && !_excludedFilter.PassesFilter(element))
                       || _pointFilter.PassesFilter(element);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private bool IsExcludedCategory(Element element)
    {
        // An element without a category gives null, which never equals the constant, so it is not
        // rejected here.
        return element?.Category?.BuiltInCategory == ExcludedCategory;
    }

    private bool HasStoredData(Element element)
    {
        return _dataWriter.__n2817c1ab501caba2b86c432e(element);
    }

    private bool IsViewSupported()
    {
        return _selectionFilters.__na58e7a9f74ec3d7bfeac3780(_uiDocument.ActiveGraphicalView);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }

    public bool IsNonDefaultCurveType(Element element)
    {
        // Elements that are not curves return false so they continue to the category and mode
        // checks.
        if (element is CurveElement curveElement)
            return curveElement.CurveElementType != AllowedCurveType;

        return false;
    }
}
