namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ICommandRunner
{
    /// <summary>
    /// The dialog that a command of its view model closes.
    /// </summary>
    void Close();
}
