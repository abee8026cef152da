namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Exposes a display name.
/// </summary>
internal interface INamed
{
    string Name { get; }

    /// <summary>Runs the job and tells how it went.</summary>
    StatusMessage Execute();
}
