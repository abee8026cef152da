namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// What LoopNode.TryAddChild did with a loop (SketchInput.GetContext), read by TreeMerger:
/// None leaves both, Replace drops the receiving node and requeues the returned nodes,
/// Requeue keeps it and requeues them.
/// </summary>
internal enum SketchContext
{
    None,
    Replace,
    Requeue
}
