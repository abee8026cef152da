namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ActionPromptBase
{
    /// <summary>
    /// Asks whether the active schedule is rebuilt or a new one is created.
    /// </summary>
    ScheduleMode PromptRebuildOrCreate2();
}
