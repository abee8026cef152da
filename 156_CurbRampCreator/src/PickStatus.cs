namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// None while picking goes on; Completed once the selection has been finished.
/// </summary>
internal enum PickStatus
{
    None,
    Completed
}
