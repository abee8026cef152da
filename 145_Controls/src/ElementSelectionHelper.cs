/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy ISegmentWriter.
/// </summary>
internal sealed class ElementSelectionHelper : ISegmentWriter
{
    public ElementSelectionHelper() : base()
    {
    }
}
