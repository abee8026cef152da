namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The values its callers name.
/// </summary>
internal enum ContextInfo
{
    RolledBack,
    Failure,
    Success,
    Cancelled,
    Failed,
    RebuildRequired,
    None
}
