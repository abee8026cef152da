namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The outcome of the latest pick, shared by the pick loop and the view handler.
/// </summary>
internal interface IHostService
{
    PickStatus Status { get; set; }
}
