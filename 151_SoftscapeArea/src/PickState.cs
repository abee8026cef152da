namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The state one sketch pick shares between its picker, its coordinator and its extraction.
/// </summary>
internal sealed class PickState
{
    public PickStatus SelectionAction { get; set; }

    public void SetStatus(PickStatus status)
    {
        SelectionAction = status;
    }
}
