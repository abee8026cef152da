/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IOptionChecker.
/// </summary>
internal sealed class EmptyBehavior2 : IOptionChecker
{
    public EmptyBehavior2() : base()
    {
    }
}
