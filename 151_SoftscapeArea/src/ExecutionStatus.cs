namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// Action waiting for the request handler (AppConfig.GetPendingAction); None when nothing waits.
/// RevitEventBridge.DispatchRequest names undo and redo bfr and bfs.
/// </summary>
internal enum ExecutionStatus
{
    None,
    Undo,
    bfr = Undo,
    Redo,
    bfs = Redo
}
