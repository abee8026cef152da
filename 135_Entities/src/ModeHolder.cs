/// <summary>
/// Holds the current SelectionMode as a plain settable property.
/// </summary>
internal class ModeHolder : IModeHolder
{
    public SelectionMode Mode { get; set; }
}
