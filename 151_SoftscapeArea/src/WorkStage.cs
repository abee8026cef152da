namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// Stage of the softscape session (AppConfig.GetStage): the journal watcher sets Active when the
/// user zooms while drawing, which the drawing loop reads as ZoomRequested.
/// </summary>
internal enum WorkStage
{
    None,
    Active,
    ZoomRequested = Active
}
