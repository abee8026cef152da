// Stand-in for the host (Revit API): a view of the model, held as an element.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;

        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            _overrides.TryGetValue(elementId, out var overrides) ? new OverrideGraphicSettings(overrides) : new OverrideGraphicSettings();

        /// <summary>Stand-in only: the elements hidden in this view.</summary>
        public ISet<ElementId> HiddenElementIds { get; } = new HashSet<ElementId>();

        public void HideElements(ICollection<ElementId> elementIds) => HiddenElementIds.UnionWith(elementIds);

        public bool IsTemplate { get; set; }

        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public int Scale { get; set; } = 100;

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            _overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);

        public SketchPlane SketchPlane { get; set; }

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;
    }
}
