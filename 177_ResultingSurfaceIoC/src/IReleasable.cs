namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal interface IReleasable
{
    /// <summary>
    /// Releases held state.
    /// </summary>
    void Release();
}
