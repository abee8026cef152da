namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal enum ScheduleMode
{
    /// <summary>
    /// CreateNew adds a new schedule, while RebuildCurrent rebuilds the schedule that already
    /// exists.
    /// </summary>
    CreateNew = 0,
    RebuildCurrent = 1,
}
