namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Surface source that can report readiness, expose its state and be reset.
/// </summary>
internal interface ISurfaceProvider
{
    bool IsReady();

    object GetState();

    void Reset();
}
