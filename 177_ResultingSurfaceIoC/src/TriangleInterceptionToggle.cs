/// <summary>
/// Turns key interception on for the length of a scope.
/// </summary>
internal sealed class TriangleInterceptionToggle : IScope
{
    public void Begin()
    {
        KeyInterception.KeyInterception.GetInstance().Enable();
    }

    public void End()
    {
        KeyInterception.KeyInterception.GetInstance().Disable();
    }
}
