namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Contract for objects that can recompute their state on request.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
