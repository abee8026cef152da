namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal interface ICacheReset
{
    /// <summary>
    /// Clears the cached state.
    /// </summary>
    void ClearCache();
}
