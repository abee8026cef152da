using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities.EnvParameters
{
    /// <summary>
    /// A stored filled region type, read from the type of a region: its name, masking, colours,
    /// line weight and fill patterns with their names. A type that draws no pattern at all cannot
    /// be rebuilt by its looks, so the region is marked WithoutTypeMasking and is drawn again as a
    /// masking region.
    /// </summary>
    public class EnvFilledRegionType
    {
        public EnvFilledRegionType(FilledRegion filledRegion)
        {
            Document doc = filledRegion.Document;
            if (!(doc.GetElement(filledRegion.GetTypeId()) is FilledRegionType regionType))
            {
                WithoutTypeMasking = true;
                return;
            }

            Name = regionType.Name;
            IsMasking = regionType.IsMasking;
            BackgroundPatternColor = regionType.BackgroundPatternColor;
            ForegroundPatternColor = regionType.ForegroundPatternColor;
            LineWeight = regionType.LineWeight;
            if (doc.GetElement(regionType.BackgroundPatternId) is FillPatternElement background)
            {
                BackgroundFillPattern = background.GetFillPattern();
                BackgroundFillPatternName = background.Name;
            }
            if (doc.GetElement(regionType.ForegroundPatternId) is FillPatternElement foreground)
            {
                ForegroundFillPattern = foreground.GetFillPattern();
                ForegroundFillPatternName = foreground.Name;
            }
            WithoutTypeMasking = BackgroundFillPattern == null && ForegroundFillPattern == null;
        }

        public string Name { get; set; }
        public bool IsMasking { get; set; }
        public bool WithoutTypeMasking { get; set; }
        public Color BackgroundPatternColor { get; set; }
        public Color ForegroundPatternColor { get; set; }
        public int LineWeight { get; set; }
        public FillPattern BackgroundFillPattern { get; set; }
        public string BackgroundFillPatternName { get; set; }
        public FillPattern ForegroundFillPattern { get; set; }
        public string ForegroundFillPatternName { get; set; }
    }
}
