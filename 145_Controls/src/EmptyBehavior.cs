/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IUIStarter.
/// </summary>
internal sealed class EmptyBehavior : IUIStarter
{
    public EmptyBehavior() : base()
    {
    }
}
