namespace PlantingAreaSchedule.Common
{
    /// <summary>
    /// The planting parameters a schedule can show. The order of the values is the order of the
    /// schedule's columns (ScheduleOptions sorts by it, and new fields are inserted by it).
    /// </summary>
    internal enum EnvScheduleFieldType
    {
        PlantMixName = 1,
        PlantingArea = 2,
        Density = 3,
        PlantMix = 4,
        TotalPlantingCount = 5,
        FamilyThumbnail = 6,
        PlantingCount = 7,
        Spacing = 8,
    }
}
