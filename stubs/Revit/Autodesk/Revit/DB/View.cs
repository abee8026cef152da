// Stand-in for the host (Revit API): a view of the model, held as an element.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;

        public bool CanBePrinted => !IsTemplate && ViewType != ViewType.Schedule && ViewType != ViewType.Undefined;

        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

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

        /// <summary>Categories are shown unless hidden; no call here hides one.</summary>
        public bool GetCategoryHidden(ElementId categoryId) => false;

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            _overrides.TryGetValue(elementId, out var overrides) ? new OverrideGraphicSettings(overrides) : new OverrideGraphicSettings();

        /// <summary>Stand-in only: the elements hidden in this view.</summary>
        public ISet<ElementId> HiddenElementIds { get; } = new HashSet<ElementId>();

        public void HideActiveWorkPlane() => IsWorkPlaneShown = false;

        public void HideElements(ICollection<ElementId> elementIds) => HiddenElementIds.UnionWith(elementIds);

        /// <summary>Temporary modes hide nothing here: an element is visible unless the view hides it.</summary>
        public bool IsElementVisibleInTemporaryViewMode(TemporaryViewMode mode, ElementId elementId) => !HiddenElementIds.Contains(elementId);

        public bool IsTemplate { get; set; }

        /// <summary>Stand-in only: whether the view shows its active work plane.</summary>
        public bool IsWorkPlaneShown { get; private set; }

        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public int Scale { get; set; } = 100;

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            _overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);

        public void ShowActiveWorkPlane() => IsWorkPlaneShown = true;

        public SketchPlane SketchPlane { get; set; }

        public TemporaryViewModes TemporaryViewModes { get; } = new TemporaryViewModes();

        public void UnhideElements(ICollection<ElementId> elementIdSet) => HiddenElementIds.ExceptWith(elementIdSet);

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;
    }
}
