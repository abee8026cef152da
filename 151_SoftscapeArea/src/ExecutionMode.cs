namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// Run profile of the softscape tool (AppConfig.GetActiveProfile): the request loop runs until Exiting.
/// </summary>
internal enum ExecutionMode
{
    Running,
    Closing,
    Exiting
}
