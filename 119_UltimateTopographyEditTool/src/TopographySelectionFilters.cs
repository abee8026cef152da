/*
 * Central source of the tool's selection rules. It builds the ISelectionFilter objects used by
 * each pick, passing itself so they can call back into its checks. It also answers element
 * questions: whether a topography is a main surface, whether an element carries the tool's storage
 * entity and lies inside the region boundary, and whether a view type supports picking. Factory
 * methods and most properties create a new object on each access. Profile point and region checks
 * go through shared ServiceContainer services.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

// provides various ISelectionFilter and element checks for selection
internal sealed class TopographySelectionFilters : ISelectionFilterFactory
{
    private readonly ILabelProvider _labelProvider;
    private readonly ElementFilter _extensibleStorageFilter;
    /// <summary>
    /// The true argument inverts the filter, so PassesMulticategoryFilter is true only for elements
    /// outside the three listed categories.
    /// </summary>
    private ElementFilter _excludedCategoriesFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>
    {
        (BuiltInCategory)(-2000500),
        (BuiltInCategory)(-2000301),
        (BuiltInCategory)(-2006000)
    }, true);

    /// <summary>
    /// IsSupportedView compares only a view's ViewType against this list; types not listed here,
    /// such as sheets or schedules, are refused.
    /// </summary>
    private IList<ViewType> _supportedTopoViews = new List<ViewType>
    {
        ViewType.Section,
        ViewType.AreaPlan,
        ViewType.CeilingPlan,
        ViewType.EngineeringPlan,
        ViewType.FloorPlan,
        ViewType.ThreeD,
        ViewType.Detail
    };

    public TopographySelectionFilters(IMarkable markable, ILabelProvider labelProvider)
    {
        _labelProvider = labelProvider;
        // Elements pass when they carry an entity of the schema with the marker's Guid, tying this
        // filter to what the marker writes.
        _extensibleStorageFilter = new ExtensibleStorageFilter(markable.Guid);
    }

    /// <summary>
    /// A new class filter is built on each call, matching both topography element kinds.
    /// </summary>
    private ElementFilter TopographyHostFilter()
    {
        return new ElementMulticlassFilter(new List<Type>
        {
            typeof(TopographySurface),
            typeof(Toposolid)
        });
    }

    public ISelectionFilter UngroupedFilter => new UngroupedElementFilter(this);

    public ISelectionFilter CursorFilter => new CursorTrackingFilter(this);

    public ISelectionFilter CursorSelectionFilter => new CursorTrackingSelectionFilter(this);

    public ISelectionFilter GetCurveSnapFilter(IList<IProfilePoint> points, IProfilePoint current, IList<Curve> curves)
    {
        return new CurveSnapSelectionFilter(this, points, current, curves);
    }

    public ISelectionFilter GetCutPreviewFilter(UIDocument uiDocument, XYZ point, IPlaneCutter cutter, bool is2D)
    {
        return new CutPreviewFilter(uiDocument, point, cutter, is2D, uiDocument);
    }

    public ISelectionFilter GetElevationPickFilter(UIDocument uiDocument, ElementId elementId)
    {
        return new ElevationPickFilter(uiDocument, elementId, this);
    }

    public ISelectionFilter GetExtensibleStorageFilter(UIDocument uiDocument)
    {
        return new ExtensibleStorageSelectionFilter(uiDocument, this);
    }

    /// <summary>
    /// Accepts only TopographySurface or Toposolid elements that are main topographies, not
    /// subregions, building pad surfaces or hosted toposolids.
    /// </summary>
    public bool AllowTopography(Element element)
    {
        if(!TopographyHostFilter().PassesFilter(element))
            return false;
        if(element is Toposolid toposolid)
            return IsMainTopography(toposolid);
        if(element is TopographySurface surface)
            return IsMainTopography(surface);
        return false;
    }

    private bool IsMainTopography(Toposolid toposolid)
    {
        // A toposolid with no host topo id counts as a main one.
        return toposolid.HostTopoId.Equals(ElementId.InvalidElementId);
    }

    private bool IsMainTopography(TopographySurface surface)
    {
        if(surface.IsSiteSubRegion)
            return false;
        if(surface.IsAssociatedWithBuildingPad)
            return false;
        return true;
    }

    public bool HasExtensibleStorage(Element element)
    {
        return _extensibleStorageFilter.PassesFilter(element);
    }

    public bool IsElementAllowed(Element element)
    {
        return _extensibleStorageFilter.PassesFilter(element) && IsInsideRegion(element);
    }

    public bool IsAllowedNeighbour(Element element, HashSet<IProfilePoint> points, IProfilePoint current)
    {
        // A copy of the caller's set is passed on, so the lookup does not touch the original.
        return IsElementAllowed(element) && IsNeighbourPoint(element, new HashSet<IProfilePoint>(points), current);
    }

    /// <summary>
    /// Takes the first Point in the element's geometry and maps its coordinate to a profile point.
    /// The element is accepted only if that profile point is in the set and is not the current
    /// point.
    /// </summary>
    private bool IsNeighbourPoint(Element element, HashSet<IProfilePoint> points, IProfilePoint current)
    {
        var coord = (element.get_Geometry(new Options()).FirstOrDefault(x => x is Point) as Point)?.Coord;
        var point = ServiceContainer.GetProfilePoints().FindPoint(coord);
        if(point == null)
            return false;
        if(point == current)
            return false;
        return points.Contains(point);
    }

    private bool IsInsideRegion(Element element)
    {
        // Elements without Point geometry have no coordinate and are rejected before the region
        // test.
        var coord = (element.get_Geometry(new Options()).FirstOrDefault(x => x is Point) as Point)?.Coord;
        if(coord == null)
            return false;
        return ServiceContainer.GetRegionBoundary().Contains(coord);
    }

    public ElementFilter TopographyFilter => _extensibleStorageFilter;

    public bool AllowFamilySymbol(FamilySymbol symbol)
    {
        // Both the type name and its family name must equal the label.
        return symbol.Name.Equals(_labelProvider.GetLabel()) && symbol.FamilyName.Equals(_labelProvider.GetLabel());
    }

    public bool AllowDirectShape(Element element)
    {
        // Floors, ceilings and roofs qualify, but Toposolid is excluded explicitly even where it
        // matches the first test.
        return (element is CeilingAndFloor || element is RoofBase) && !(element is Toposolid);
    }

    public ElementFilter GetFilterOnlyForLinks()
    {
        return new ElementMulticlassFilter(new List<Type>
        {
            typeof(CurveElement),
            typeof(RevitLinkInstance)
        });
    }

    public ElementFilter CreateRegionEdgeFilter()
    {
        return new LogicalOrFilter(new CurveElementFilter(CurveElementType.DetailCurve), new CurveElementFilter(CurveElementType.ModelCurve));
    }

    public ISelectionFilter GetEdgePointFilter(ElementId elementId, UIDocument uiDocument)
    {
        return new EdgePointSelectionFilter(elementId, uiDocument, this);
    }

    public ISelectionFilter GetSketchPlaneSnapFilter(UIDocument uiDocument, IPointEditor pointEditor)
    {
        return new SketchPlaneSnapFilter(uiDocument, pointEditor, this);
    }

    public bool IsPlanOr3DView(View view)
    {
        return view is ViewPlan || view is View3D;
    }

    public bool IsSiteCategoryOrNull(Element element)
    {
        // A missing category counts as a match, and so does the single category id built from the
        // constant.
        return element.Category == null || element.Category.Id.Equals(new ElementId((BuiltInCategory)(-2000500)));
    }

    public bool PassesMulticategoryFilter(Element element)
    {
        return _excludedCategoriesFilter.PassesFilter(element);
    }

    public ISelectionFilter GetTopographyEditFilter(IPointSelector pointSelector, Document document)
    {
        return new TopographyEditSelectionFilter(pointSelector, this, document);
    }

    /// <summary>
    /// A new category filter is built on each access.
    /// </summary>
    public ElementFilter CategoryFilter => new ElementCategoryFilter((BuiltInCategory)(-2000055));

    public bool IsSupportedView(View view)
    {
        // A null view, as when no graphical view is active, is refused.
        if(view == null)
            return false;
        return _supportedTopoViews.Contains(view.ViewType);
    }

    public ISelectionFilter GetExcludeIdsFilter(IList<ElementId> ids)
    {
        return new ExcludeIdsSelectionFilter(ids);
    }

    /// <summary>
    /// Mirrors the main-topography rules: subregion and building pad surfaces and hosted toposolids
    /// are copyable, while main ones and any other element are not.
    /// </summary>
    public bool IsCopyable(Element element)
    {
        if(element is TopographySurface surface)
            return ValidateForTopography(surface);
        if(element is Toposolid toposolid)
            return IsAvailableForTopography(toposolid);
        return false;
    }

    public ISelectionFilter GetMeshPreviewFilter(UIDocument uiDocument, ElementId elementId)
    {
        return new MeshPreviewSelectionFilter(elementId, uiDocument);
    }

    public ISelectionFilter GetMarkedElementFilter()
    {
        return new MarkedElementSelectionFilter();
    }

    /// <summary>
    /// Walks from the element to its first dependent Sketch. It returns true when any curve in that
    /// sketch passes the cut or exterior wall line test; an invalid element, no sketch or an
    /// invalid sketch gives false.
    /// </summary>
    public bool IsMonitored(Element elem)
    {
        if(elem?.IsValidObject != true)
            return false;
        var sketchId = GetMassingSketchId(elem);
        if(sketchId == null)
            return false;
        var sketch = elem.Document.GetElement(sketchId) as Sketch;
        if(sketch?.IsValidObject != true)
            return false;
        return ValidateSketch(sketch);
    }

    public ISelectionFilter GetLinkedImportFilter(Document document)
    {
        return new LinkedImportFilter(document);
    }

    public ISelectionFilter GetElementIdFilter(IList<ElementId> ids)
    {
        return new ElementIdSelectionFilter(ids);
    }

    public bool IsEditable(Element element)
    {
        // A DirectShape counts only in one category; any other kind of element is not editable.
        if(element is DirectShape)
            return element.Category.BuiltInCategory == (BuiltInCategory)(-2001012);
        return false;
    }

    public ISelectionFilter CreateCategoryPickFilter()
    {
        return new CategorySelectionFilter();
    }

    public ISelectionFilter CreateMulticategoryPickFilter()
    {
        return new BlockingSelectionFilter();
    }

    public SketchSelectionFilter GetSketchFilter(UIDocument uiDocument)
    {
        return new SketchSelectionFilter(uiDocument);
    }

    private bool ValidateSketch(Sketch sketch)
    {
        var lines = sketch.GetAllElements().Select(sketch.Document.GetElement).OfType<CurveElement>();
        return lines.Any(CutOrExteriorWallLine);
    }

    private bool ValidateAsExteriorWallLine(CurveElement curve)
    {
        // Either parameter must read integer 1; a missing parameter gives null, which does not
        // equal 1.
        return curve.get_Parameter((BuiltInParameter)(-1006007))?.AsInteger() == 1 ||
               curve.get_Parameter((BuiltInParameter)(-1006000))?.AsInteger() == 1;
    }

    private bool ValidateAsCutLine(CurveElement curve)
    {
        // Only the parameter's presence matters, not its value.
        return curve.get_Parameter((BuiltInParameter)(-1006012)) != null;
    }

    private ElementId GetMassingSketchId(Element elem)
    {
        // FirstOrDefault yields null when no sketch depends on the element, and IsMonitored checks
        // for that.
        return elem.GetDependentElements(new ElementClassFilter(typeof(Sketch))).FirstOrDefault();
    }

    private bool IsAvailableForTopography(Toposolid toposolid)
    {
        return !toposolid.HostTopoId.Equals(ElementId.InvalidElementId);
    }

    private bool ValidateForTopography(TopographySurface surface)
    {
        return surface.IsSiteSubRegion || surface.IsAssociatedWithBuildingPad;
    }

    private bool CutOrExteriorWallLine(CurveElement curve)
    {
        return ValidateAsCutLine(curve) || ValidateAsExteriorWallLine(curve);
    }
}
