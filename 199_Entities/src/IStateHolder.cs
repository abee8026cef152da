namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IStateHolder
{
    /// <summary>
    /// Gets and sets the shared schedule state.
    /// </summary>
    PromptChoice ReadStoredMode();

    void WriteStoredMode(PromptChoice state);
}
