/// <summary>
/// Reports whether a command can run right now.
/// </summary>
internal interface IEnableState
{
    /// <summary>
    /// Callers should check this before starting the command.
    /// </summary>
    bool IsEnabled();
}
