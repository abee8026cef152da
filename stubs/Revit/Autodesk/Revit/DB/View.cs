// Stand-in for the host (Revit API): a view of the model, held as an element.
namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();

        private readonly System.Collections.Generic.Dictionary<ElementId, OverrideGraphicSettings> _overrides = new System.Collections.Generic.Dictionary<ElementId, OverrideGraphicSettings>();

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) => _overrides.TryGetValue(elementId, out var settings) ? settings : new OverrideGraphicSettings();

        /// <summary>Stand-in only: the elements hidden in this view.</summary>
        public System.Collections.Generic.ISet<ElementId> HiddenElementIds { get; } = new System.Collections.Generic.HashSet<ElementId>();

        public void HideElements(System.Collections.Generic.ICollection<ElementId> elementIds) => HiddenElementIds.UnionWith(elementIds);

        public bool IsTemplate { get; set; }

        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ RightDirection { get; set; } = XYZ.BasisX;

        public int Scale { get; set; } = 100;

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) => _overrides[elementId] = overrideGraphicSettings;

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;

        public ViewType ViewType { get; set; } = ViewType.FloorPlan;
    }
}
