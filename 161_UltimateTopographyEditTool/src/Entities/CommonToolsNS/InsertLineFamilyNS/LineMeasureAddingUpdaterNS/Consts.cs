// In the updater's own namespace: UltimateTopographyEditTool.Consts is a namespace (Consts.Numbers).
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.LineMeasureAddingUpdaterNS
{
    /// <summary>
    /// The fixed id of the line-measure updater, the same in every session so the host knows it.
    /// </summary>
    internal static class Consts
    {
        public const string LineMeasureTextUpdaterUniqueId = "7bcd08e7-f010-4502-bc07-b9ab23c01c69";
    }
}
