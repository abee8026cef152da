namespace ResultingSurfaceIoC;

/// <summary>
/// Whether the existing topography is ignored or considered when the surface is created.
/// </summary>
internal enum SelectionMode
{
    Default,
    IgnoreExisting,
    ConsiderExisting
}
