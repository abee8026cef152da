/*
 * Classifies schedule field types for column setup: the plant mix name, the planting area, and the
 * area or count columns that show totals.
 */
using PlantingAreaSchedule.Common;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal static class FieldTypeExtensions
{
    /// <summary>
    /// True for PlantMixName and PlantingArea; TotalPlantingCount, for example, fails both checks
    /// and returns false.
    /// </summary>
    public static bool IsPlantMixOrArea(this EnvScheduleFieldType fieldType)
    {
        if (fieldType != EnvScheduleFieldType.PlantMixName)
        {
        if (fieldType != EnvScheduleFieldType.PlantingArea)
          return false;
        }
        return true;
    }

    public static bool IsPlantingAreaOrCount(this EnvScheduleFieldType fieldType)
    {
        switch (fieldType)
        {
            case EnvScheduleFieldType.PlantingArea:
            case EnvScheduleFieldType.TotalPlantingCount:
                return true;
            default:
                return false;
        }
    }

    public static bool IsPlantMixName(this EnvScheduleFieldType fieldType)
    {
        return fieldType == EnvScheduleFieldType.PlantMixName;
    }
}
