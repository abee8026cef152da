/*
 * Supplies the Revit selection filters and element tests used by the topography editing tools.
 * Most selection filters are created fresh on each request, and many receive this factory so they
 * can call back into its predicates. Topo points are recognised by an extensible-storage filter
 * built once from the mark storage's schema Guid. Border-point and set checks read the first Point
 * in an element's geometry and resolve it through the topo services in the IoC container. Slope
 * detection goes from an element to its dependent Sketch and then to the sketch's curve elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ResourceFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using HostObjAttributes = Autodesk.Revit.DB.HostObjAttributes;
using Point = Autodesk.Revit.DB.Point;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory
{
    internal class FiltersFactory : IFiltersFactory
    {
        private readonly IResourceFactory _resourceFactory;
        /// <summary>
        /// Passes elements that carry an entity of the mark storage's schema; such elements are
        /// treated as topo points everywhere in this class and exposed through
        /// TopoPointElementFilter.
        /// </summary>
        private readonly ElementFilter _topoPointsFilter;
        /// <summary>
        /// Expression-bodied, so every access builds a new multiclass filter that passes only
        /// TopographySurface and Toposolid instances.
        /// </summary>
        private ElementFilter _topoFilter => new ElementMulticlassFilter(new List<Type>()
        {
            typeof(TopographySurface), typeof(Toposolid)
        });
        /// <summary>
        /// The final true inverts the filter, so it passes every element that is not a road,
        /// hardscape or planting.
        /// </summary>
        private ElementFilter _categoryFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>()
        {
            BuiltInCategory.OST_Roads, BuiltInCategory.OST_Hardscape, BuiltInCategory.OST_Planting
        }, true);
        /// <summary>
        /// Checked by IsViewValidForSelecting; 3D views are not listed here, although
        /// IsViewProperForSpecifyBorder accepts them.
        /// </summary>
        private IList<ViewType> _allowedViewTypes = new List<ViewType>()
        {
            ViewType.FloorPlan, ViewType.Walkthrough, ViewType.Elevation, ViewType.CeilingPlan, 
            ViewType.Detail, ViewType.EngineeringPlan, ViewType.AreaPlan
        };

        public FiltersFactory(IMarkStorage markStorage, IResourceFactory resourceFactory)
        {
            _resourceFactory = resourceFactory;
            // The Guid is read once here, so the filter stays bound to the schema the mark storage
            // reports at construction.
            _topoPointsFilter = new ExtensibleStorageFilter(markStorage.Guid);
        }

        /// <summary>
        /// Each get returns a new filter instance that holds this factory for its element checks.
        /// </summary>
        public ISelectionFilter MatchReferenceTopoSelectionFilter
        {
            get => new MatchReferenceTopoSelectionFilter(this);
        }

        public ISelectionFilter TopoPointsSelectionFilter
        {
            get => new TopoPointsSelectionFilter(this);
        }

        public ISelectionFilter BorderTopoPointsSelectionFilter
        {
            get => new BorderTopoPointSelectionFilter(this);
        }

        public ISelectionFilter BorderTopoPointsSelectionFilterWithinSet
            (IList<ITopoPoint> set, ITopoPoint topoPoint, IList<Curve> curves)
        {
            return new BorderTopoPointsSelectionFilterWithinSetSelectionFilter(this, set, topoPoint, curves);
        }

        public ISelectionFilter GetTopoMovePointSelectionFilter(UIDocument uiDoc, XYZ firstPoint, 
            IPointMovePlaneManager pointMovePlaneManager, bool isMovePreview)
        {
            return new PointMoveSelectionFilter(uiDoc, firstPoint, pointMovePlaneManager, isMovePreview, uiDoc);
        }

        public ISelectionFilter GetAddPointsSelectionFilter(UIDocument uiDoc, ElementId topoId)
        {
            return new AddPointsSelectionFilter(uiDoc, topoId, this);
        }

        public ISelectionFilter GetAddFacesSelectionFilter(UIDocument uidoc)
        {
            return new AddFacesSelectionFilter(uidoc, this);
        }

        /// <summary>
        /// The class filter runs first; the type checks then reject dependent elements, so only
        /// top-level toposolids and plain topography surfaces pass.
        /// </summary>
        public bool IsTopoElement(Element elem)
        {
            if (!_topoFilter.PassesFilter(elem)) return false;
            if (elem is Toposolid topsolid) return IsValidToposolid(topsolid);
            if (elem is TopographySurface topo) return IsValidTopography(topo);
            return false;
        }

        private bool IsValidToposolid(Toposolid topsolid)
        {
            // A toposolid with a host topo is a subdivision of another one; only those whose
            // HostTopoId is InvalidElementId count as editable.
            return topsolid.HostTopoId.Equals(ElementId.InvalidElementId);
        }

        private bool IsValidTopography(TopographySurface topo)
        {
            if (topo.IsSiteSubRegion) return false;
            if (topo.IsAssociatedWithBuildingPad) return false;
            return true;
        }

        public bool IsElemTopoPoint(Element elem)
        {
            return _topoPointsFilter.PassesFilter(elem);
        }

        /// <summary>
        /// Both conditions must hold: the element carries the topo point mark, and its geometry
        /// point lies on the topography boundary.
        /// </summary>
        public bool IsElemBorderPoint(Element elem)
        {
            if (_topoPointsFilter.PassesFilter(elem))
            {
                return IsBorderPoint(elem);
            }
            else
            {
                return false;
            }
        }

        public bool IsElemBorderPointWithinSet(Element elem, HashSet<ITopoPoint> set, ITopoPoint topoPoint)
        {
            // The set is copied before lookup, so the check never touches the caller's set.
            if (IsElemBorderPoint(elem)) return IsSetContainsElem(elem, new HashSet<ITopoPoint>(set), topoPoint);
            else return false;
        }

        private bool IsSetContainsElem(Element elem, HashSet<ITopoPoint> set, ITopoPoint point)
        {
            // Only the first Point in the element's geometry is used to find the matching topo
            // point.
            var arbitPoint = elem.get_Geometry(new Options()).FirstOrDefault(x => x is Point) as Point;
            XYZ? xyz = arbitPoint?.Coord;
            var tPoint = IoCContainer.TopoPointsCollector.GetTopoPointByPoint(xyz);
            if (tPoint == null) return false;
            // ITopoPoint is an interface, so == compares references here; the reference point
            // itself is never reported as a member of its own set.
            if (tPoint == point) return false;
            return set.Contains(tPoint);
        }

        private bool IsBorderPoint(Element elem)
        {
            var arbitPoint = elem.get_Geometry(new Options()).FirstOrDefault(x => x is Point) as Point;
            var xyz = arbitPoint?.Coord;
            // An element whose geometry has no Point is not a border point.
            if (xyz == null) return false;
            return IoCContainer.TopoManager.IsBoundaryPoint(xyz);
        }

        public ElementFilter TopoPointElementFilter
        {
            get => _topoPointsFilter;
        }

        /// <summary>
        /// Both the type name and the family name must equal the resource's line family name,
        /// compared case-sensitively with string.Equals.
        /// </summary>
        public bool IsProperLineFamilySymbol(FamilySymbol familySymbol)
        {
            return familySymbol.Name.Equals(_resourceFactory.LineFamilyName) &&
                   familySymbol.FamilyName.Equals(_resourceFactory.LineFamilyName);
        }

        public bool IsFloorOrCeilingOrRoofButNotToposolid(Element elem)
        {
            if (elem is CeilingAndFloor || elem is RoofBase)
            {
                // Toposolid is excluded explicitly even when it passes the floor, ceiling or roof
                // type check.
                return elem is not Toposolid;
            }
            return false;
        }

        public ElementFilter GetAddLinesSelectionElementFilter()
        {
            return new ElementMulticlassFilter(new List<Type>()
            {
                typeof(CurveElement), typeof(RevitLinkInstance)
            });
        }

        /// <summary>
        /// Combines model curves and curve elements of type Curve with OR, so an element of either
        /// kind passes.
        /// </summary>
        public ElementFilter CurveElementFilter()
        {
            ElementFilter lineFilter = new CurveElementFilter(CurveElementType.ModelCurve);
            ElementFilter arcFilter = new CurveElementFilter(CurveElementType.Curve);
            return new LogicalOrFilter(lineFilter, arcFilter);
        }

        public ISelectionFilter GetSurfaceFromEdgeSelectionFilter(ElementId topoId, UIDocument uiDocument)
        {
            return new SurfaceFromEdgeSelectionFilter(topoId, uiDocument, this);
        }
        
        public ISelectionFilter GetAddLinesSelectionFilter(UIDocument uiDoc, AddLineSelectionCadMode addLineSelectionCadMode)
        {
            // ByLine mode filters against the CAD fake element storage resolved from the
            // container; every other mode uses the element-based add-lines filter.
            if (addLineSelectionCadMode.Equals(AddLineSelectionCadMode.ByLine))
            {
                return new CadLineSelectionFilter(IoCContainer.ResolveMain<ICadFakeElementStorage>());
            }
            else
            {
                return new AddLinesSelectionFilter(uiDoc, this);
            }
        }

        public ISelectionFilter GetSurfaceRegionSelectionFilter(UIDocument uidoc, 
            ISpecifySurfaceRegionPreviewCreator previewCreator)
        {
            return new SurfaceRegionSelectionFilter(uidoc, previewCreator, this);
        }

        public bool IsViewProperForSpecifyBorder(View view)
        {
            // Only plan views and 3D views are accepted for specifying a border.
            if (view is ViewPlan) return true;
            if (view is View3D) return true;
            return false;
        }

        public bool IsFakeUnderlyeElement(Element element)
        {
            // An element with no category counts as a fake underlay; one with a category counts
            // only if it is a road.
            if (element.Category != null)
            {
                return element.Category.Id.Equals(new ElementId(BuiltInCategory.OST_Roads));
            }

            return true;
        }

        public bool IsElementsBoundingBoxProper(Element element)
        {
            // Because _categoryFilter is inverted, this returns true for elements outside the
            // road, hardscape and planting categories.
            return _categoryFilter.PassesFilter(element);
        }

        public ISelectionFilter GetInsertMidPointsPreviewFilter(IInsertMidPointsSelectionPreviewCreator previewCreator,
            Document doc)
        {
            return new InsertMidPointsPreviewFilter(previewCreator, this, doc);
        }

        public ElementFilter WorkPlaneElementFilter
        {
            // Built anew on each access; it passes only elements in the OST_CLines category.
            get => new ElementCategoryFilter(BuiltInCategory.OST_CLines);
        }

        public bool IsViewValidForSelecting(View view)
        {
            if (view == null) return false;
            
            // The view qualifies only if its ViewType is in _allowedViewTypes, so a View3D or
            // section is rejected.
            return _allowedViewTypes.Contains(view.ViewType);
        }

        public ISelectionFilter GetExternalPointsSelectionFilter(IList<ElementId> forbidenIds)
        {
            return new ExternalPointsSelectionFilter(forbidenIds);
        }

        /// <summary>
        /// The inverse of the validity rules in IsTopoElement: hosted toposolids and subregion or
        /// pad-bound surfaces count as dependent, and other elements do not.
        /// </summary>
        public bool IsTopoElementDependentElement(Element element)
        {
            if (element is TopographySurface topo) return IsTopographySurfaceDependentElement(topo);
            if (element is Toposolid toposolid) return IsToposolidDependentElement(toposolid);
            return false;
        }

        public ISelectionFilter GetSplitLineSelectionFilter(UIDocument uiDoc, ElementId topoId)
        {
            return new SplitLineSelectionFilter(topoId, uiDoc);
        }

        public ISelectionFilter GetHighlightedTopoElementSelectionFilter()
        {
            return new HighlightedTopoElementSelectionFilter();
        }

        public bool HasDefineSlopeElement(Element element)
        {
            // Deleted or invalid elements and sketches stop the search early with false rather
            // than being queried further.
            if (element == null || element.IsValidObject != true) return false;
            // Null means the element has no dependent Sketch, for example an element created
            // without a sketch-based boundary.
            var sketchId = GetSketch(element);
            if (sketchId == null) return false;
            var sketch = element.Document.GetElement(sketchId) as Sketch;
            if (sketch == null || sketch.IsValidObject != true) return false;
            return HasDefineSlopeElementInSketch(sketch);
        }

        public ISelectionFilter GetImportCadSelectionFilter(Document doc)
        {
            return new ImportCadSelectionFilter(doc);
        }

        public ISelectionFilter GetAddLinesCADBoundingBoxSelectionFilter(IList<ElementId> ids)
        {
            return new ByIdSelectionFilter(ids);
        }

        public bool IsAlignment(Element element)
        {
            if (element is DirectShape)
            {
                // Only DirectShapes in the structural framing centrelines category are treated as
                // alignments.
                return element.Category.BuiltInCategory.Equals(BuiltInCategory.OST_StructuralFramingCentrelines);
            }

            return false;
        }

        public ISelectionFilter GetTemporaryPointsSelectionFilter()
        {
            return new TemporaryPointsSelectionFilter();
        }

        public ISelectionFilter GetEmptySelectionFilter()
        {
            return new EmptySelectionFilter();
        }

        public MoveByMouseSelectionFiler GetMoveByMouseSelectionFiler(UIDocument uiAppActiveUiDocument)
        {
            return new MoveByMouseSelectionFiler(uiAppActiveUiDocument);
        }

        private bool HasDefineSlopeElementInSketch(Sketch sketch)
        {
            // Sketch member ids are resolved to elements, and OfType drops every non-curve element
            // as well as any id that did not resolve.
            return sketch.GetAllElements().Select(sketch.Document.GetElement).OfType<CurveElement>()
                .Any(x=> IsSlopeArrow(x) || IsSlopedSketchLine(x));
        }

        private bool IsSlopedSketchLine(CurveElement curveElement)
        {
            // A curve counts as a sloped sketch line when its road compound component or retaining
            // compound component parameter has the integer value 1.
            Parameter isRoadParameter = curveElement.get_Parameter(BuiltInParameter.ROAD_COMPOUND_COMPONENT);
            bool isRoad = isRoadParameter != null && isRoadParameter.AsInteger() == 1;
            if (!isRoad)
            {
                Parameter isRetainingParameter = curveElement.get_Parameter(BuiltInParameter.RETAINING_COMPOUND_COMPONENT);
                // If the road parameter is missing or 0 and the retaining parameter is missing,
                // the curve is not sloped.
                if (isRetainingParameter == null) return false;
                return isRetainingParameter.AsInteger() == 1;
            }

            return true;
        }

        private bool IsSlopeArrow(CurveElement curveElement)
        {
            // Only the presence of this parameter marks a slope arrow; its value is never read.
            Parameter slopeParameterString = curveElement.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            return slopeParameterString != null;
        }

        private ElementId GetSketch(Element element)
        {
            // Returns the first dependent Sketch id, or null when there is none, which
            // HasDefineSlopeElement checks.
            return element.GetDependentElements(new ElementClassFilter(typeof(Sketch))).FirstOrDefault();
        }
        
        private bool IsToposolidDependentElement(Toposolid toposolid)
        {
            return !toposolid.HostTopoId.Equals(ElementId.InvalidElementId);
        }

        private bool IsTopographySurfaceDependentElement(TopographySurface topo)
        {
            if (topo.IsSiteSubRegion) return true;
            if (topo.IsAssociatedWithBuildingPad) return true;
            return false;
        }
    }
}
