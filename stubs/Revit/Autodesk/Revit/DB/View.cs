// Stand-in for the host (Revit API): a view of the model, held as an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly List<ElementId> _filters = new List<ElementId>();
        private readonly HashSet<ElementId> _hiddenCategories = new HashSet<ElementId>();
        private readonly HashSet<int> _hiddenWorksets = new HashSet<int>();
        private HashSet<ElementId> _isolated;
        private List<ElementId> _nonControlledTemplateParameterIds = new List<ElementId>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;

        /// <summary>A category can be hidden in a view unless the view is a schedule or sheet.</summary>
        public bool CanCategoryBeHidden(ElementId categoryId) => AreGraphicsOverridesAllowed();

        /// <summary>Makes the temporary isolation lasting: every other element of the document is hidden in the view.</summary>
        public void ConvertTemporaryHideIsolateToPermanent()
        {
            if (_isolated == null)
                return;
            HiddenElementIds.UnionWith(Document.Elements.Where(e => e != this && !_isolated.Contains(e.Id)).Select(e => e.Id));
            _isolated = null;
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

        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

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
            return Document.AddElement(copy).Id;
        }

        public bool GetCategoryHidden(ElementId categoryId) => _hiddenCategories.Contains(categoryId);

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            _overrides.TryGetValue(elementId, out var overrides) ? new OverrideGraphicSettings(overrides) : new OverrideGraphicSettings();

        /// <summary>The filters applied to the view.</summary>
        public ICollection<ElementId> GetFilters() => _filters.ToList();

        /// <summary>Stand-in only: the elements hidden in this view.</summary>
        public ISet<ElementId> HiddenElementIds { get; } = new HashSet<ElementId>();

        /// <summary>Removes the view's work plane grid (the element of category OST_IOSSketchGrid that the view owns).</summary>
        public void HideActiveWorkPlane()
        {
            foreach (var grid in WorkPlaneGrids())
                Document.Delete(grid.Id);
        }

        public void HideElements(ICollection<ElementId> elementIds) => HiddenElementIds.UnionWith(elementIds);

        /// <summary>Shows only the given elements, until the temporary mode ends or is made lasting.</summary>
        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) => _isolated = new HashSet<ElementId>(elementIds);

        public void IsolateElementTemporary(ElementId elementId) => IsolateElementsTemporary(new List<ElementId> { elementId });

        public bool IsWorksetVisible(WorksetId worksetId) => !_hiddenWorksets.Contains(worksetId.IntegerValue);

        public bool IsTemplate { get; set; }

        public XYZ Origin { get; set; } = XYZ.Zero;

        public void RemoveFilter(ElementId filterElementId) => _filters.Remove(filterElementId);

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public int Scale { get; set; } = 100;

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (hide)
                _hiddenCategories.Add(categoryId);
            else
                _hiddenCategories.Remove(categoryId);
        }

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

        public TemporaryViewModes TemporaryViewModes { get; } = new TemporaryViewModes();

        public void UnhideElements(ICollection<ElementId> elementIdSet) => HiddenElementIds.ExceptWith(elementIdSet);

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;

        private IEnumerable<Element> WorkPlaneGrids() =>
            Document.Elements.Where(e => e.OwnerViewId == Id && e.Category?.BuiltInCategory == BuiltInCategory.OST_IOSSketchGrid).ToList();
    }
}
