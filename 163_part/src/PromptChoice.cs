namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// The stored answer to the recreate-images question; Undefined (nothing stored) asks again.
/// </summary>
internal enum PromptChoice
{
    Undefined = 0,
    Yes = 1,
    No = 2,
}
