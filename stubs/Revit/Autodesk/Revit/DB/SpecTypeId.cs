// Stand-in for the host (Revit API): ids of the host's data specs (only those the callers name).
namespace Autodesk.Revit.DB
{
    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
    }
}
