// Stand-in for the host (Revit API): a view of the model, held as an element.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly HashSet<ElementId> _hidden = new HashSet<ElementId>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;

        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            _overrides.TryGetValue(elementId, out var overrides) ? new OverrideGraphicSettings(overrides) : new OverrideGraphicSettings();

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            foreach (ElementId id in elementIdSet)
                _hidden.Add(id);
        }

        /// <summary>Stand-in only: whether the element is hidden in this view.</summary>
        internal bool IsElementHidden(ElementId id) => _hidden.Contains(id);

        public bool IsTemplate { get; set; }

        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public int Scale { get; set; } = 100;

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            _overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            foreach (ElementId id in elementIdSet)
                _hidden.Remove(id);
        }

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;
    }
}
