namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// Stage of the softscape session (AppConfig.GetStage).
/// </summary>
internal enum WorkStage
{
    None,
    Active,
    ZoomRequested
}
