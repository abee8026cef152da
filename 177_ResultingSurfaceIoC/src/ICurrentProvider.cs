internal interface ICurrentProvider
{
    /// <summary>
    /// Reads the active startup phase; SetActive changes it.
    /// </summary>
    StartupPhase GetActive();

    void SetActive(StartupPhase phase);
}
