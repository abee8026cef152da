namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Contract for components that need an explicit start.
/// </summary>
internal interface IStartable
{
    void Start();
}
