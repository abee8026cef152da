namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
internal interface ICurrentProvider
{
    /// <summary>
    /// Reads the active startup phase; SetActive changes it.
    /// </summary>
    StartupPhase GetActive();

    void SetActive(StartupPhase phase);
}
