/*
 * Holds the size, spacing, tag type and placement style of a range legend. It builds defaults from
 * the document's length units and turns itself into RevitLegendGenerator thumbnail and tag
 * options. RangeLegendSettingsStorage saves and restores these values, while this class keeps the
 * tag type as a UniqueId string.
 */
using ColorAnalyseCommonSchemas.Misc;
using RevitLegendGenerator.Entities.Options;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    public class LegendSettings
    {
        /// <summary>
        /// Leaves every value at its default: zero sizes, a null tag id and HasLeader false.
        /// </summary>
        public LegendSettings()
        {
        }

        public LegendSettings(Style style, double width, double height, double gap, string matTagUniqueId, double distToTag)
        {
            Style = style;
            Width = width;
            Height = height;
            Gap = gap;
            MatTagUniqueId = matTagUniqueId;
            DistToTag = distToTag;
            // Centered styles get no leader and every other style gets one. HasLeader stays
            // settable afterwards, so it can drift away from Style.
            HasLeader = !style.Equals(Style.Horizontal_Center) && !style.Equals(Style.Vertical_Center);
        }

        public static LegendSettings GetDefault(Autodesk.Revit.DB.Document doc, string defaultMaterialTagUniqueId)
        {
            // Imperial projects get round values (20, 10, 5, 0.1), and all other projects get a
            // different fixed set. Both sets are the numbers the storage class writes as feet.
            bool useImperial = IsImperial(doc);
            double width = useImperial ? 20 : 16.404199475065617;
            double height = useImperial ? 10 : 6.561679790026246;
            double gap = useImperial ? 5 : 3.280839895013123;
            double distToTag = useImperial ? 0.100 : 0.09842519685039369;
            return new LegendSettings(Style.Vertical_Left, width, height, gap, defaultMaterialTagUniqueId, distToTag);
        }

        private static bool IsImperial(Autodesk.Revit.DB.Document doc)
        {
            Autodesk.Revit.DB.ForgeTypeId lengthUnit = doc.GetUnits().GetFormatOptions(Autodesk.Revit.DB.SpecTypeId.Length).GetUnitTypeId();

            // Any of these five length units counts as imperial; every other unit falls through to
            // the non-imperial defaults.
            return lengthUnit.Equals(Autodesk.Revit.DB.UnitTypeId.Feet) ||
                lengthUnit.Equals(Autodesk.Revit.DB.UnitTypeId.FeetFractionalInches) ||
                lengthUnit.Equals(Autodesk.Revit.DB.UnitTypeId.UsSurveyFeet) ||
                lengthUnit.Equals(Autodesk.Revit.DB.UnitTypeId.FractionalInches) ||
                lengthUnit.Equals(Autodesk.Revit.DB.UnitTypeId.Inches);
        }

        public ThumbnailOptions GetThumbnailOptions()
        {
            return new ThumbnailOptions(Width, Height, Gap);
        }

        public TagCreationOptions GetTagCreationOptions(Autodesk.Revit.DB.Document doc)
        {
            // Resolves the stored UniqueId; a missing or invalid element leaves the tag type as
            // InvalidElementId.
            Autodesk.Revit.DB.Element elem = doc.GetElement(MatTagUniqueId);
            Autodesk.Revit.DB.ElementId tagTypeId = IsValid(elem) ? elem.Id : Autodesk.Revit.DB.ElementId.InvalidElementId;
            return new TagCreationOptions(tagTypeId, EmptyMarker.aja(Style), DistToTag, HasLeader);
        }

        private bool IsValid(Autodesk.Revit.DB.Element elem)
        {
            return elem != null && elem.IsValidObject;
        }

        public Style Style { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Gap { get; set; }

        public string MatTagUniqueId { get; set; }
        public double DistToTag { get; set; }

        public bool HasLeader { get; set; }
    }
}
