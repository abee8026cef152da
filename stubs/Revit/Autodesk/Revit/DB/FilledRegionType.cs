// Stand-in for the host (Revit API): the type of a filled region: its foreground and background patterns and colours, and its boundary's line weight.
namespace Autodesk.Revit.DB
{
    public class FilledRegionType : ElementType
    {
        public FilledRegionType()
        {
            Category = new Category(BuiltInCategory.OST_DetailComponents);
        }

        public Color BackgroundPatternColor { get; set; } = new Color(0, 0, 0);

        public ElementId BackgroundPatternId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The older host's name of the foreground pattern colour.</summary>
        public Color Color
        {
            get => ForegroundPatternColor;
            set => ForegroundPatternColor = value;
        }

        protected override void CopyTo(ElementType copy)
        {
            var type = (FilledRegionType)copy;
            type.BackgroundPatternColor = BackgroundPatternColor;
            type.BackgroundPatternId = BackgroundPatternId;
            type.ForegroundPatternColor = ForegroundPatternColor;
            type.ForegroundPatternId = ForegroundPatternId;
            type.IsMasking = IsMasking;
            type.LineWeight = LineWeight;
        }

        public Color ForegroundPatternColor { get; set; } = new Color(0, 0, 0);

        public ElementId ForegroundPatternId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The older host's name of the foreground pattern.</summary>
        public ElementId FillPatternId
        {
            get => ForegroundPatternId;
            set => ForegroundPatternId = value;
        }

        /// <summary>A type that draws neither a foreground nor a background pattern is empty.</summary>
        public bool IsEmpty => ForegroundPatternId == ElementId.InvalidElementId && BackgroundPatternId == ElementId.InvalidElementId;

        public bool IsMasking { get; set; }

        public int LineWeight { get; set; } = 1;
    }
}
