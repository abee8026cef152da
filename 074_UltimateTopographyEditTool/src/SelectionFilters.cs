/*
 * Central factory for the tool's selection logic. It builds ISelectionFilter objects for the
 * picking steps, passing itself to most of them, and offers element, view and family-type
 * predicates as well as Revit ElementFilters. The many SelectionFilter overloads differ only in
 * parameter types, so the arguments decide which one runs. Point elements are recognised by
 * extensible storage under the holder's guid, and the point registry and boundary checker are read
 * through the service locator.
 */
#region

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

internal sealed class SelectionFilters : ISelectionFilterFactory
{
    private readonly ILocalizer _localizer;
    /// <summary>
    /// Passes elements that carry extensible-storage data of the schema with the holder's guid.
    /// </summary>
    private readonly ElementFilter _filter;
    /// <summary>
    /// Replaced by each call to the four-argument overload that takes a displacement point.
    /// </summary>
    private PointPickFilter _currentSelectionFilter;

    /// <summary>
    /// Inverted filter: passes every element outside the cameras, section-box and viewers
    /// categories.
    /// </summary>
    private ElementFilter _differentCategoryFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>
    {
        BuiltInCategory.OST_Cameras, BuiltInCategory.OST_SectionBox, BuiltInCategory.OST_Viewers
    }, true);

    private IList<ViewType> _allowingViews = new List<ViewType>
    {
        ViewType.Section, ViewType.AreaPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan,
        ViewType.FloorPlan,
        ViewType.ThreeD, ViewType.Detail
    };

    public SelectionFilters(IGuidHolder mark, ILocalizer localizer)
    {
        _localizer = localizer;
        _filter = new ExtensibleStorageFilter(mark.Guid);
    }

    /// <summary>
    /// A new class filter is built on every read.
    /// </summary>
    private ElementFilter TopoFilter => new ElementClassFilter(typeof(TopographySurface));

    /// <summary>
    /// Passes curve elements and Revit link instances.
    /// </summary>
    public ElementFilter CreateClassFilter()
    {
        return new ElementMulticlassFilter(new List<Type> {typeof(CurveElement), typeof(RevitLinkInstance)});
    }

    public ISelectionFilter Create_3DModelTopographyCurveFilter()
    {
        return new ForTopographyCurve(this);
    }

    public ISelectionFilter Create_TopographyFilter()
    {
        return new ElementSelectionFilter(this);
    }

    public ISelectionFilter Create_TopographyFilterEditingMode()
    {
        return new ElementSelectionFilter2(this);
    }

    public ISelectionFilter SelectionFilter(IList<ITopoPoint> inheritedTopoInfos,
        ITopoPoint keyInherited)
    {
        return new PointSelectionFilter(this, inheritedTopoInfos, keyInherited);
    }

    public ISelectionFilter SelectionFilter(UIDocument doc,
        XYZ displacementPoint, IPlaneConsumer settings, bool isFirstSelecting)
    {
        _currentSelectionFilter = new PointPickFilter(doc, displacementPoint, settings,
            isFirstSelecting, doc);
        return _currentSelectionFilter;
    }

    public ISelectionFilter SelectionFilter(UIDocument doc,
        ElementId transactionGroupId)
    {
        return new PickingFilterByFloor(doc, transactionGroupId, this);
    }

    public ISelectionFilter SelectionFilter(UIDocument doc)
    {
        return new TopographyLinkSelectionFilter(doc, this);
    }

    /// <summary>
    /// Accepts only topography surfaces that are not sub-regions, are not tied to a building pad,
    /// and have editable points.
    /// </summary>
    public bool SelectionFilter(Element candidate)
    {
        if (!(candidate is TopographySurface surface)
            || surface.IsSiteSubRegion
            || surface.IsAssociatedWithBuildingPad
            || !surface.ArePointsEditable) return false;
        return TopoFilter.PassesFilter(candidate);
    }

    public bool ExtensibleStoragePassingFilter(Element candidate)
    {
        return _filter.PassesFilter(candidate);
    }

    /// <summary>
    /// Needs both the storage mark and a Point geometry that the boundary checker places on the
    /// boundary; an element without Point geometry fails.
    /// </summary>
    public bool IsAllowedElement(Element candidate)
    {
        return _filter.PassesFilter(candidate) && CheckTopographyElement(candidate);
    }

    /// <summary>
    /// The set is copied before the check. A candidate passes only if it is allowed, maps to a
    /// registered topo point, is not the key itself and is in the set.
    /// </summary>
    public bool SelectionFilter(Element candidate, HashSet<ITopoPoint> horstExceptKey,
        ITopoPoint horstKey)
    {
        return IsAllowedElement(candidate) &&
               CheckTopographyElementSpecialCase(candidate, new HashSet<ITopoPoint>(horstExceptKey),
                   horstKey);
    }

    private bool CheckTopographyElementSpecialCase(Element candidate, HashSet<ITopoPoint> horstExceptKey,
        ITopoPoint horstKey)
    {
        var point = (candidate.get_Geometry(new Options()).FirstOrDefault(i => i is Point) as Point)?.Coord;
        ITopoPoint horstCandidate = ServiceLocator.PointRegistry().TryGetTopoData(point);
        if (horstCandidate == null) return false;
        if (horstCandidate == horstKey) return false;
        return horstExceptKey.Contains(horstCandidate);
    }

    private bool CheckTopographyElement(Element candidate)
    {
        var point = (candidate.get_Geometry(new Options()).FirstOrDefault(i => i is Point) as Point)?.Coord;
        if (point == null) return false;
        return ServiceLocator.BoundaryChecker().IfBelongsBoundary(point);
    }

    public ElementFilter Filter_WatchedElement()
    {
        return _filter;
    }

    /// <summary>
    /// Both the type name and the family name must equal the same localized string.
    /// </summary>
    public bool SelectionFilter(FamilySymbol pointFamilyType)
    {
        return pointFamilyType.Name.Equals(_localizer.Localize())
               && pointFamilyType.FamilyName.Equals(_localizer.Localize());
    }

    /// <summary>
    /// Floors and ceilings derive from CeilingAndFloor, and roofs from RoofBase.
    /// </summary>
    public bool IsCandidateSite(Element candidate)
    {
        return candidate is CeilingAndFloor || candidate is RoofBase;
    }

    /// <summary>
    /// Passes detail curves or model curves.
    /// </summary>
    public ElementFilter CreateCurveFilter()
    {
        return new LogicalOrFilter(new CurveElementFilter(CurveElementType.DetailCurve),
            new CurveElementFilter(CurveElementType.ModelCurve));
    }

    public ISelectionFilter SelectionFilter(ElementId srcId, UIDocument doc)
    {
        return new ChildSelectionFilterByFront(srcId, doc, this);
    }

    public ISelectionFilter SelectionFilter(UIDocument doc, IPointPicker picker)
    {
        return new SketchPlaneFilter(doc, picker, this);
    }

    public bool SelectionFilter(View view)
    {
        return view is ViewPlan || view is View3D;
    }

    /// <summary>
    /// True for elements without a category or in the cameras category.
    /// </summary>
    public bool IsTopoSource(Element candidate)
    {
        return candidate.Category == null ||
               candidate.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Cameras));
    }

    public bool IsHostElement(Element candidate)
    {
        return _differentCategoryFilter.PassesFilter(candidate);
    }

    public ISelectionFilter SelectionFilter(IGeometryAnchor anchor, Document document)
    {
        return new ModeSelectionFilter(anchor, this, document);
    }

    public ElementFilter Filter_WorkPlaneGrid()
    {
        return new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid);
    }

    /// <summary>
    /// Null views are rejected; other views pass only when their type is in the allowed list, so an
    /// elevation view, for example, fails.
    /// </summary>
    public bool AllowingView(View view)
    {
        if (view is null) return false;
        return _allowingViews.Contains(view.ViewType);
    }

    /// <summary>
    /// True only for topography sub-regions.
    /// </summary>
    public bool IsEditableElement(Element candidate)
    {
        TopographySurface surface = candidate as TopographySurface;
        return surface != null && surface.IsSiteSubRegion;
    }

    /// <summary>
    /// True only for topography surfaces tied to a building pad.
    /// </summary>
    public bool IsVisibleElement(Element candidate)
    {
        TopographySurface surface = candidate as TopographySurface;
        return surface != null && surface.IsAssociatedWithBuildingPad;
    }

    public ISelectionFilter SelectionFilter(IList<ElementId> furnitureIds)
    {
        return new FilterByFurniture(furnitureIds);
    }
}
