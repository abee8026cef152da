// Stand-in for the host (Revit API): a view of the model, held as an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly List<ElementId> _filters = new List<ElementId>();
        private readonly HashSet<int> _hiddenWorksets = new HashSet<int>();
        private List<ElementId> _nonControlledTemplateParameterIds = new List<ElementId>();
        private ElementId _primaryViewId = ElementId.InvalidElementId;
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _categoryOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public bool AreAnalyticalModelCategoriesHidden { get; set; }

        public bool AreAnnotationCategoriesHidden { get; set; }

        public bool AreCoordinationModelHandlesHidden { get; set; }

        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;

        public bool AreModelCategoriesHidden { get; set; }

        public bool CanBePrinted => !IsTemplate && ViewType != ViewType.Schedule && ViewType != ViewType.Undefined;

        /// <summary>Every category can be hidden here but an invalid one, unless a template controls the view's category visibility or the view is a schedule or sheet.</summary>
        public bool CanCategoryBeHidden(ElementId categoryId) =>
            categoryId != null && categoryId != ElementId.InvalidElementId && ViewTemplateId == ElementId.InvalidElementId && AreGraphicsOverridesAllowed();

        /// <summary>Temporary hiding and isolating work in views that show the model (not in schedules or sheets).</summary>
        public bool CanUseTemporaryVisibilityModes() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;

        /// <summary>Makes the temporary hiding and isolation lasting: the temporarily hidden categories are hidden, and with an isolation every other element of the document is hidden in the view.</summary>
        public void ConvertTemporaryHideIsolateToPermanent()
        {
            HiddenCategoryIds.UnionWith(TemporarilyHiddenCategoryIds);
            TemporarilyHiddenCategoryIds.Clear();
            if (!TemporarilyIsolatedElementIds.Any())
                return;
            HiddenElementIds.UnionWith(Document.Elements.Where(e => e != this && !TemporarilyIsolatedElementIds.Contains(e.Id)).Select(e => e.Id));
            TemporarilyIsolatedElementIds = new HashSet<ElementId>();
        }

        /// <summary>A template made of the view: a view template element holding the view's settings.</summary>
        public View CreateViewTemplate()
        {
            var template = (View)System.Activator.CreateInstance(GetType(), true);
            template.IsTemplate = true;
            template.Name = Name;
            template.ViewType = ViewType;
            template.DisplayStyle = DisplayStyle;
            return Document.AddElement(template);
        }

        /// <summary>Ends a temporary mode: hide/isolate shows again what it hid; properties mode ends.</summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            if (mode == TemporaryViewMode.TemporaryHideIsolate)
            {
                TemporarilyHiddenElementIds.Clear();
                TemporarilyIsolatedElementIds = new HashSet<ElementId>();
            }
            if (mode == TemporaryViewMode.TemporaryViewProperties)
                TemporaryViewPropertiesId = ElementId.InvalidElementId;
        }

        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        /// <summary>Whether the crop box crops the view.</summary>
        public bool CropBoxActive { get; set; }

        public bool CropBoxVisible { get; set; } = true;

        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Coarse;

        /// <summary>A template's detail level is kept by the template itself.</summary>
        public bool CanModifyDetailLevel() => !IsTemplate;

        public ViewDiscipline Discipline { get; set; } = ViewDiscipline.Architectural;

        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.Wireframe;

        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            var copy = (View)System.Activator.CreateInstance(GetType(), true);
            copy.Name = Name + " Copy 1";
            copy.Origin = Origin;
            copy.RightDirection = RightDirection;
            copy.Scale = Scale;
            copy.UpDirection = UpDirection;
            copy.ViewDirection = ViewDirection;
            copy.ViewTemplateId = ViewTemplateId;
            copy.ViewType = ViewType;
            foreach (var parameter in GetOrderedParameters())
                copy.AddParameter(new Parameter(parameter.Definition, parameter.StorageType));
            if (duplicateOption == ViewDuplicateOption.AsDependent)
                copy._primaryViewId = Id;
            return Document.AddElement(copy).Id;
        }

        /// <summary>The level the view is associated with (null for views without one).</summary>
        public Level GenLevel { get; set; }

        /// <summary>Shows the view for now with the properties of the given view (a template or the view itself).</summary>
        public bool EnableTemporaryViewPropertiesMode(ElementId templateId)
        {
            TemporaryViewPropertiesId = templateId;
            return true;
        }

        public OverrideGraphicSettings GetCategoryOverrides(ElementId categoryId) =>
            _categoryOverrides.TryGetValue(categoryId, out var overrides) ? new OverrideGraphicSettings(overrides) : new OverrideGraphicSettings();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            _overrides.TryGetValue(elementId, out var overrides) ? new OverrideGraphicSettings(overrides) : new OverrideGraphicSettings();

        public bool GetCategoryHidden(ElementId categoryId) => HiddenCategoryIds.Contains(categoryId);

        /// <summary>The view this one depends on (a view duplicated as dependent), else the invalid id.</summary>
        public ElementId GetPrimaryViewId() => _primaryViewId;
        public void HideCategoriesTemporary(ICollection<ElementId> elementIds) => TemporarilyHiddenCategoryIds.UnionWith(elementIds);

        /// <summary>The filters applied to the view.</summary>
        public ICollection<ElementId> GetFilters() => _filters.ToList();

        /// <summary>The parameters the template leaves to each view: none until they are set, a template controls all of them.</summary>
        public ICollection<ElementId> GetNonControlledTemplateParameterIds() => _nonControlledTemplateParameterIds.ToList();

        /// <summary>The parameters the view, as a template, may control: its own.</summary>
        public ICollection<ElementId> GetTemplateParameterIds() =>
            GetOrderedParameters().Select(p => p.Definition is InternalDefinition d ? new ElementId(d.BuiltInParameter) : p.Id).ToList();

        /// <summary>A valid category's graphics can be overridden where the view allows overrides.</summary>
        public bool IsCategoryOverridable(ElementId elementId) => elementId != null && elementId != ElementId.InvalidElementId && AreGraphicsOverridesAllowed();

        /// <summary>Stand-in only: the categories hidden in the view.</summary>
        public ISet<ElementId> HiddenCategoryIds { get; } = new HashSet<ElementId>();

        /// <summary>Stand-in only: the elements hidden in this view.</summary>
        public ISet<ElementId> HiddenElementIds { get; } = new HashSet<ElementId>();

        /// <summary>Removes the view's work plane grid (the element of category OST_IOSSketchGrid that the view owns).</summary>
        public void HideActiveWorkPlane()
        {
            foreach (var grid in WorkPlaneGrids())
                Document.Delete(grid.Id);
        }

        public void HideElementTemporary(ElementId elementId) => TemporarilyHiddenElementIds.Add(elementId);

        public void HideElements(ICollection<ElementId> elementIds) => HiddenElementIds.UnionWith(elementIds);

        public void HideElementsTemporary(ICollection<ElementId> elementIds) => TemporarilyHiddenElementIds.UnionWith(elementIds);

        /// <summary>Whether the element can be hidden in the view: an element of the document that is no view.</summary>
        public bool CanElementBeHidden(ElementId elementId) => Document?.GetElement(elementId) is Element element && !(element is View);

        public PartsVisibility PartsVisibility { get; set; } = PartsVisibility.ShowPartsOnly;

        /// <summary>The view's caption: its kind and name.</summary>
        public string Title => ViewType + ": " + Name;

        public void IsolateElementTemporary(ElementId elementId) => IsolateElementsTemporary(new List<ElementId> { elementId });

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) => TemporarilyIsolatedElementIds = new HashSet<ElementId>(elementIds);

        /// <summary>An element is visible unless the view hides it, hides it for now, or isolates others.</summary>
        public bool IsElementVisibleInTemporaryViewMode(TemporaryViewMode mode, ElementId elementId) =>
            !HiddenElementIds.Contains(elementId) && !TemporarilyHiddenElementIds.Contains(elementId)
            && (TemporarilyIsolatedElementIds.Count == 0 || TemporarilyIsolatedElementIds.Contains(elementId));

        public bool IsInTemporaryViewMode(TemporaryViewMode mode) =>
            mode == TemporaryViewMode.TemporaryHideIsolate ? TemporarilyHiddenElementIds.Count > 0 || TemporarilyIsolatedElementIds.Count > 0
            : TemporaryViewModes.RevealHiddenElements;

        public bool IsTemporaryHideIsolateActive() => IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);

        public bool IsWorksetVisible(WorksetId worksetId) => !_hiddenWorksets.Contains(worksetId.IntegerValue);

        public bool IsTemplate { get; set; }

        /// <summary>Stand-in only: whether the view shows its active work plane.</summary>
        public bool IsWorkPlaneShown => WorkPlaneGrids().Any();

        public XYZ Origin { get; set; } = XYZ.Zero;

        public void RemoveFilter(ElementId filterElementId) => _filters.Remove(filterElementId);

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public int Scale { get; set; } = 100;

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (!CanCategoryBeHidden(categoryId))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view's template controls its category visibility.");
            if (hide)
                HiddenCategoryIds.Add(categoryId);
            else
                HiddenCategoryIds.Remove(categoryId);
        }

        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrideGraphicSettings) =>
            _categoryOverrides[categoryId] = new OverrideGraphicSettings(overrideGraphicSettings);

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            _overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);

        /// <summary>The parameters that a template applied to the view does not control.</summary>
        public void SetNonControlledTemplateParameterIds(ICollection<ElementId> newSet) => _nonControlledTemplateParameterIds = newSet.ToList();

        public void SetWorksetVisibility(WorksetId worksetId, WorksetVisibility visible)
        {
            if (visible == WorksetVisibility.Hidden)
                _hiddenWorksets.Add(worksetId.IntegerValue);
            else
                _hiddenWorksets.Remove(worksetId.IntegerValue);
        }

        public int ShadowIntensity { get; set; }

        public SketchPlane SketchPlane { get; set; }

        /// <summary>Shows the work plane as a grid element of category OST_IOSSketchGrid that the view owns.</summary>
        public void ShowActiveWorkPlane()
        {
            if (!WorkPlaneGrids().Any())
                Document.AddElement(new Element { Category = new Category(BuiltInCategory.OST_IOSSketchGrid), OwnerViewId = Id });
        }

        public SunAndShadowSettings SunAndShadowSettings { get; } = new SunAndShadowSettings();

        public int SunlightIntensity { get; set; }

        /// <summary>Stand-in only: the elements the view shows alone for now; none while no isolation is on.</summary>
        public ISet<ElementId> TemporarilyIsolatedElementIds { get; private set; } = new HashSet<ElementId>();

        /// <summary>Stand-in only: the categories hidden temporarily.</summary>
        public ISet<ElementId> TemporarilyHiddenCategoryIds { get; } = new HashSet<ElementId>();

        public TemporaryViewModes TemporaryViewModes { get; } = new TemporaryViewModes();

        /// <summary>Stand-in only: the view whose properties the view shows for now (invalid outside that mode).</summary>
        public ElementId TemporaryViewPropertiesId { get; private set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: the elements hidden in this view until its temporary mode ends.</summary>
        public ISet<ElementId> TemporarilyHiddenElementIds { get; } = new HashSet<ElementId>();

        public void UnhideElements(ICollection<ElementId> elementIdSet) => HiddenElementIds.ExceptWith(elementIdSet);

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;

        private IEnumerable<Element> WorkPlaneGrids() =>
            Document.Elements.Where(e => e.OwnerViewId == Id && e.Category?.BuiltInCategory == BuiltInCategory.OST_IOSSketchGrid).ToList();
    }
}
