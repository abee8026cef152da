/// <summary>
/// Implements ISketchPlaneModel with one settable PickState property.
/// </summary>
sealed class SessionBinding : ISketchPlaneModel
{
    public PickState PickState { get; set; }
}
