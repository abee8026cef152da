/*
 * Builds a label from the localized GENERATED text, " at ", and the elevation formatted as a
 * length in the document's units.
 */
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    public class RevitIsogypsumReferencePlaneName : IIsogypsumReferencePlaneName
    {
        public string GetName(Document document, double elevation)
        {
            var unit = UnitFormatUtils.Format(document.GetUnits(),
                SpecTypeId.Length,
                elevation,
                false);
            return Localizer.Translate(Properties.OtherStrings.GENERATED) + " at " + unit;
        }
    }
}
