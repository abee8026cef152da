namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Holds the outcome of the latest pick; any value other than None makes the ramp data read as
/// null.
/// </summary>
internal sealed class SelectionContext : IHostService
{
    public PickStatus Status { get; set; }
}
