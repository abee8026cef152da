// Stand-in for the host (Revit API): how values of one spec are shown: the unit and the rounding.
namespace Autodesk.Revit.DB
{
    public class FormatOptions
    {
        public FormatOptions(ForgeTypeId unitTypeId, double accuracy)
        {
            UnitTypeId = unitTypeId;
            Accuracy = accuracy;
        }

        public double Accuracy { get; set; }

        public DisplayUnitType DisplayUnits => UnitUtils.ToDisplayUnitType(UnitTypeId);

        public ForgeTypeId GetUnitTypeId() => UnitTypeId;

        private ForgeTypeId UnitTypeId { get; }
    }
}
