namespace ResultingSurfaceIoC;

/// <summary>
/// The state of the tool's start, kept in the registry: not yet known, just started, changed, ready.
/// </summary>
internal enum StartupPhase
{
    Undefined,
    Initial,
    Changed,
    Ready
}
