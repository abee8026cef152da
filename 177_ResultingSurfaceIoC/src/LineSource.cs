namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Where the selection round's next step comes from (the workflow, a pick of elements, the command, a reset), and the
/// round's own states (playing, finding new elements, the reference changed).
/// </summary>
internal enum LineSource
{
    Workflow,
    ElementPicking,
    ExternalCommand,
    Reset,
    Play,
    FindNew,
    ReferenceChange
}
