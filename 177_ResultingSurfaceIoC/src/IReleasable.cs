namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// The user's request to stop a long build: the steps ask between their parts whether it stands.
/// </summary>
internal interface IReleasable
{
    /// <summary>
    /// Takes the request: tells whether one stood, and clears it.
    /// </summary>
    bool Release();

    /// <summary>
    /// Whether a request to stop stands.
    /// </summary>
    bool IsReleased();
}
