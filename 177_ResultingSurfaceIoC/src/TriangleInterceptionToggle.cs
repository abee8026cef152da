namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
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
